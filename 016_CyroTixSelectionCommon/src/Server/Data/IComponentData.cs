namespace CyroTix.Selection.Common.Server.Data
{
	using System;
	using CyroTix.MultiLang;
	using CyroTix.Selection.Common.Components;

	/// <summary>Common data of a stored selection component (selection, fieldset, outputset, filterset).</summary>
	public interface IComponentData
	{
		Guid Id { get; set; }
		MultiLangString Name { get; set; }
		string SelectionTypeId { get; set; }
		SelectionComponentTypeInfo SelectionComponentTypeInfo { get; set; }
		/// <summary>
		/// Read-only here, unlike most members. SelectionApi takes a trans table of 0 as none and
		/// then uses the main table.
		/// </summary>
		int MainTable { get; }
		int TransTable { get; }
		bool Dynamic { get; set; }
		bool IsStandardComponent { get; set; }
		int? PackageId { get; set; }
		bool IsFavorite { get; set; }
		string FavIcon { get; set; }
	}
}
