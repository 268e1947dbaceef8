using ZalroNor.Configuration;
using CyroTix.MultiLang;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace CyroTix.Process.Lib.Packages
{
	[Serializable]
	[DebuggerDisplay("ScriptArgument: {Name}/{TypeName}")]
	public sealed class ScriptArgument : INotifyPropertyChanged, ICloneable, IComparable<ScriptArgument>
	{
		#region Construction/Destruction
		public ScriptArgument()
		{
			// This matches [DefaultValue(true)], so an absent IsOptional element reads back as
			// optional.
			IsOptional = true;
		}

		public ScriptArgument(string name, Type type, string description, bool isOptional = true)
		{
			Name = name;
			Type = type;
			Description = description ?? "";
			IsOptional = isOptional;
		}
		#endregion Construction/Destruction

		#region Event Handlers
		[field: NonSerialized]
		[field: global::CyroTix.Framework.Serialization.LanronoNonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
		}
		#endregion Event Handlers

		#region API
		public object Clone()
		{
			return new ScriptArgument( Name, Type, Description, IsOptional )
			{
				MultiDescription = new MultiLangString(MultiDescription)
			};
		}
		#endregion API

		#region UI
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value?.Trim();
				OnPropertyChanged( nameof( Name ) );
			}
		}

		/// <summary>
		/// Type itself is not XML-serializable, so it is persisted through TypeName.
		/// </summary>
		[XmlIgnore]
		public Type Type
		{
			// _type is not serialized, so after deserialization it is rebuilt lazily from
			// _typeName. It stays null if Type.GetType cannot resolve that name.
			get { return _type ?? ( _type = Type.GetType( _typeName ) ); }
			set
			{
				_type = value;
				_typeName = _type.AssemblyQualifiedName;
				OnPropertyChanged( nameof( Type ) );
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				OnPropertyChanged( nameof( Description ) );
			}
		}

		[XmlElement( nameof( IsOptional ) )]
		[DefaultValue(true)]
		public bool IsOptional
		{
			get { return _isOptional; }
			set
			{
				_isOptional = value;
				OnPropertyChanged( nameof( IsOptional ) );
			}
		}

		public MultiLangString MultiDescription
		{
			get
			{
				MultiLangString multiDescription = _multiDescription;
				// When nothing is stored, a new instance is built from Description on every read.
				// Changes made to that returned object are not kept.
				return multiDescription ?? new MultiLangString(Description ?? "", setAll: true);
			}
			set
			{
				_multiDescription = value;
				OnPropertyChanged(nameof(MultiDescription));
			}
		}
		#endregion UI

		#region Runtime
		public string TypeName
		{
			// Strips the version and everything after it from each assembly name, including those
			// inside generic arguments. For example, "List`1[[System.String, mscorlib,
			// Version=…]], mscorlib, Version=…" becomes "List`1[[System.String, mscorlib]],
			// mscorlib".
			get { return Regex.Replace( Regex.Replace( Type.AssemblyQualifiedName ?? "", ", Version=.+?\\]", "]" ), ", Version=.+?$", "" ); }
			// A name that the alias table cannot resolve becomes typeof(object), so Type is never
			// set to null from here.
			set { Type = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement( value ) ?? typeof( object ); }
		}

		public int Index { get; set; }

		/// <summary>
		/// Name takes no part in the ordering, so arguments that differ only by name compare as
		/// equal.
		/// </summary>
		public int CompareTo(ScriptArgument other)
		{
			int cmp = string.Compare(TypeName, other.TypeName, StringComparison.Ordinal);
			if (cmp != 0)
				return cmp;

			cmp = Index.CompareTo(other.Index);
			if (cmp != 0)
				return cmp;

			cmp = string.Compare(Description, other.Description, StringComparison.Ordinal);
			if (cmp != 0)
				return cmp;

			cmp = MultiDescription.CompareTo(other.MultiDescription);
			if (cmp != 0)
				return cmp;

			cmp = string.Compare(Type.FullName, other.Type.FullName, StringComparison.Ordinal);
			if (cmp != 0)
				return cmp;

			return _isOptional.CompareTo(other._isOptional);
		}
		#endregion Runtime

		#region System
		public static bool CanMergeScriptArgumentSignatures( List<ScriptArgument> systemRuleArguments, List<ScriptArgument> userRuleArguments )
		{
			// Matching ignores order and only needs each system argument to appear somewhere in
			// the user list. Extra user arguments of any optionality still pass.
			return systemRuleArguments.All( n => userRuleArguments.Any( m => m.Name == n.Name && m.Type == n.Type && m.IsOptional == n.IsOptional ) );
		}

		public static bool CanMergeLibScriptArgumentSignatures(List<ScriptArgument> systemRuleArguments, List<ScriptArgument> userRuleArguments)
		{
			if (systemRuleArguments.Count > userRuleArguments.Count)
			{
				// system always includes all arguments so cannot merge if user's has less
				return false;
			}

			// see if all our matching arguments match, name ,type, and optionality
			for (int i = 0; i < systemRuleArguments.Count; i++)
			{
				ScriptArgument sysArg = systemRuleArguments[i];
				ScriptArgument userArg = userRuleArguments[i];

				if (!sysArg.Name.Equals(userArg.Name))
				{
					return false;
				}

				if (sysArg.Type != userArg.Type)
				{
					return false;
				}

				if (sysArg.IsOptional != userArg.IsOptional)
				{
					return false;
				}
			}

			// at this point all corresponding arguments match so if the user's has more arguments 
			// it can be merged but the one's that be can only be optional
			if (userRuleArguments.Count > systemRuleArguments.Count)
			{
				List<ScriptArgument> extraUserArguments = userRuleArguments.Skip(systemRuleArguments.Count).ToList();
				foreach (ScriptArgument extraUserArgument in extraUserArguments)
				{
					if (!extraUserArgument.IsOptional)
					{
						// if any extra user argument is not optional, that's grounds to prevent merge
						return false;
					}
				}
			}

			return true;
		}

		public static List<ScriptArgument> MergeScriptArguments( List<ScriptArgument> systemRuleArguments, List<ScriptArgument> userRuleArguments )
		{
			// The list is copied, but the argument objects inside it are shared with the callers'
			// lists.
			List<ScriptArgument> mergedArguments = systemRuleArguments.ToList();

			// if the user has set any optional arguments past the end of the system rule
			// they count as valid arguments
			// since the system rule is always the total set of arguments in a rule
			// this bit is pretty darn easy
			// adds user arguments after the system arguments only, as the system arguments are the expected contract
			if ( userRuleArguments.Count > systemRuleArguments.Count )
			{
				List<ScriptArgument> extraUserArguments = userRuleArguments.Skip( systemRuleArguments.Count ).ToList();
				foreach ( ScriptArgument extraUserArgument in extraUserArguments )
				{
					// This changes the user's own argument objects in place and raises
					// PropertyChanged on them. Compatibility is not checked here.
					extraUserArgument.IsOptional = true;
				}
				mergedArguments.AddRange( extraUserArguments );
			}

			return mergedArguments;
		}
		#endregion System

		#region Fields
		private string _description;
		private string _name;
		[NonSerialized]
		[global::CyroTix.Framework.Serialization.LanronoNonSerialized]
		private Type _type;
		private string _typeName;
		private MultiLangString _multiDescription;
		private bool _isOptional;
		#endregion Fields
	}
}
