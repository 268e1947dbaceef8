/*
 * Holds how one field is laid out on a card: grid cells (row, column, spans) for its label, value
 * and unit, light and dark colors, offsets, font sizes and multilingual texts. Most layout values
 * are XML attributes with declared defaults, and the constructors assign those same values so that
 * serialized data reads back unchanged. Copy builds a separate instance with its own copies of the
 * texts.
 */
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CyroTix.DefLib.Core.View
{
	[LanronoSerializable]
	public class CadField : FieldAdapter, ICardField
	{
		[XmlAttribute]
		public override int FId { get => base.FId; set => base.FId = value; }
		public override MultiLangString Name { get => base.Name; set => base.Name = value; }
		public MultiLangString Unit { get; set; }
		public MultiLangString View { get; set; }
		public MultiLangString Tooltip { get; set; }

		/// <summary>
		/// XmlSerializer leaves out a property that equals its DefaultValue. When the XML is read
		/// back, the missing attribute keeps the value the constructor set, so Init must assign
		/// these same numbers.
		/// </summary>
		[DefaultValue(-1)]
		[XmlAttribute]
		public int LabelRow { get; set; }
		[XmlAttribute, DefaultValue(1)]
		public int LabelRowspan { get; set; }
		[XmlAttribute, DefaultValue(-1)]
		public int LabelColumn { get; set; }
		[XmlAttribute, DefaultValue(1)]
		public int LabelColspan { get; set; }

		[XmlAttribute, DefaultValue(-1)]
		public int ValueRow { get; set; }
		[XmlAttribute, DefaultValue(1)]
		public int ValueRowspan { get; set; }
		[XmlAttribute, DefaultValue(-1)]
		public int ValueColumn { get; set; }
		[XmlAttribute, DefaultValue(1)]
		public int ValueColspan { get; set; }

		[DefaultValue(-1)]
		[XmlAttribute]
		public int UnitColumn { get; set; }
		[XmlAttribute, DefaultValue(-1)]
		public int UnitRow { get; set; }
		[DefaultValue(1)]
		[XmlAttribute]
		public int UnitRowspan { get; set; }
		[XmlAttribute, DefaultValue(1)]
		public int UnitColspan { get; set; }

		/// <summary>
		/// Length, the font sizes and the colors default to 0 or null, which already matches the
		/// type defaults, so Init does not touch them.
		/// </summary>
		[XmlAttribute, DefaultValue (0)]
		public int Length { get; set; }

		[XmlAttribute, DefaultValue(null)]
		public string LightColorLabel { get; set; }
		[XmlAttribute, DefaultValue(null)]
		public string DarkColorLabel { get; set; }
		[XmlAttribute, DefaultValue(null)]
		public string LightColorValue { get; set; }
		[XmlAttribute, DefaultValue(null)]
		public string DarkColorValue { get; set; }
		[XmlAttribute, DefaultValue(null)]
		public string LightColorUnit { get; set; }
		[XmlAttribute, DefaultValue(null)]
		public string DarkColorUnit { get; set; }

		/// <summary>
		/// The offset default of 2 appears both here and in Init. Changing only one of them would
		/// make an omitted attribute read back as a different value.
		/// </summary>
		[DefaultValue(2)]
		[XmlAttribute]
		public double LabelXoffset { get; set; }
		[XmlAttribute, DefaultValue(2)]
		public double LabelYoffset { get; set; }
		[XmlAttribute, DefaultValue(0)]
		public double LabelFontSize { get; set; }

		[XmlAttribute, DefaultValue(2)]
		public double ValueXoffset { get; set; }
		[XmlAttribute, DefaultValue(2)]
		public double ValueYoffset { get; set; }
		[XmlAttribute, DefaultValue(0)]
		public double ValueFontSize { get; set; }

		[XmlAttribute, DefaultValue(2)]
		public double UnitXoffset { get; set; }
		[XmlAttribute, DefaultValue(2)]
		public double UnitYoffset { get; set; }
		[XmlAttribute, DefaultValue(0)]
		public double UnitFontSize { get; set; }

		public CadField()
		{
			Init();
		}

		/// <summary>
		/// Takes the base data from field, resets the layout through Init, then copies over the
		/// unit text from field.
		/// </summary>
		public CadField(Field field) : base (field)
		{
			Init();
			this.Unit = field.Unit;
		}

		/// <summary>
		/// Every constructor must run this, because DefaultValue attributes only describe defaults
		/// and never assign them.
		/// </summary>
		private void Init()
		{
			// Every position starts at -1 and every span at 1.
			this.ValueColumn = this.ValueRow = this.UnitColumn = this.UnitRow = this.LabelColumn = this.LabelRow = -1;
			this.ValueRowspan = this.UnitRowspan = this.LabelRowspan = this.ValueColspan = this.UnitColspan = this.LabelColspan = 1;
			this.LabelXoffset = 2;
			this.LabelYoffset = 2;
			this.ValueXoffset = 2;
			this.ValueYoffset = 2;
			this.UnitXoffset = 2;
			this.UnitYoffset = 2;
		}

		/// <summary>
		/// For example, returns "12 [Pressure]" for FId 12.
		/// </summary>
		public override string ToString()
		{
			return $"{FId} [{(string)Name}]";
		}

		/// <summary>
		/// Uses the parameterless constructor, so Init runs first and the initializer then
		/// overwrites each listed property. Name, Tooltip, Unit and View are copied through their
		/// own Copy, or left null, so edits to the copy's texts do not reach this instance.
		/// </summary>
		public CadField Copy()
		{
			return new CadField
			{
				DarkColorLabel = DarkColorLabel,
				DarkColorUnit = DarkColorUnit,
				DarkColorValue = DarkColorValue,
				FId = FId,
				LabelColspan = LabelColspan,
				LabelColumn = LabelColumn,
				LabelFontSize = LabelFontSize,
				LabelRow = LabelRow,
				LabelRowspan = LabelRowspan,
				LabelXoffset = LabelXoffset,
				LabelYoffset = LabelYoffset,
				Length = Length,
				LightColorLabel = LightColorLabel,
				LightColorUnit = LightColorUnit,
				LightColorValue = LightColorValue,
				Name = Name == null ? null : Name.Copy(),
				Tooltip = Tooltip == null ? null : Tooltip.Copy(),
				Unit = Unit == null ? null : Unit.Copy(),
				UnitColspan = UnitColspan,
				UnitColumn = UnitColumn,
				UnitFontSize = UnitFontSize,
				UnitRow = UnitRow,
				UnitRowspan = UnitRowspan,
				UnitXoffset = UnitXoffset,
				UnitYoffset = UnitYoffset,
				ValueColspan = ValueColspan,
				ValueColumn = ValueColumn,
				ValueFontSize = ValueFontSize,
				ValueRow = ValueRow,
				ValueRowspan = ValueRowspan,
				ValueXoffset = ValueXoffset,
				ValueYoffset = ValueYoffset,
				View = this.View == null ? null : this.View.Copy(),

				DbField = DbField,
				TableNo = TableNo,
				PackageId = PackageId
			};
		}

		/// <summary>
		/// Left out of the XML when 0.
		/// </summary>
		[DefaultValue(0)]
		[XmlAttribute("PackageId")]
		public int PackageId { get; set; }
	}
}
