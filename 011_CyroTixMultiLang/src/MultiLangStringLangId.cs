/*
 * Builds a MultiLangString that is identified only by a numeric language-database entry, either
 * directly or from text of the form id#rest.
 */
using System;

using CyroTix.Framework.Serialization;
using CyroTix.Framework.Serialization.BinaryPrimitives;

using CyroTix.MultiLang.LangCachePrivate;

namespace CyroTix.MultiLang {
	[LanronoSerializable]
	public class MultiLangStringLangId: MultiLangString {
		public MultiLangStringLangId() { }

		public MultiLangStringLangId(int langDbEntry, string de): this((long)langDbEntry) { }

		public MultiLangStringLangId(long langId) {
			this.LangDbEntry = langId;
		}

		/// <summary>
		/// Split with a count of 2 cuts at the first '#' only, so "42#a#b" gives id 42 and rest
		/// "a#b"; Int32.Parse throws on a non-numeric id.
		/// </summary>
		public static MultiLangString CreateLangEntryStringFromLangEntry(string val) {
			string[] a = val.Split(new char[]{'#'}, 2);


			if(a==null || a.Length!=2) throw new ArgumentException("unable to parse lang string");

			return new MultiLangStringLangId(Int32.Parse(a[0]), a[1]);
		}


	}

}
