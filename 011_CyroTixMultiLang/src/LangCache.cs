/*
 * Keeps one array of texts per language in a static thread-safe dictionary shared by all callers.
 * Instance(lang) builds a missing cache through UnityLangCacheFactory, the overload taking a
 * SortedDictionary replaces the stored cache with the given entries, and both first clear every
 * cache when the factory reports NeedsReset. Lookups accept ids from 1 to Length-1.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Collection;

namespace CyroTix.MultiLang
{
    public sealed class LangCache
    {
        private static readonly ThreadSafeDictionary<LHLangs, LangCache> Caches = new ThreadSafeDictionary<LHLangs, LangCache>();

		private readonly LHLangs _lang;

		private readonly string[] _entries = new string[10000];

		/// <summary>
		/// Example: keys {0:a, 3:b} give [a, NI1, NI2, b]; every missing index is filled with NI
		/// followed by that index.
		/// </summary>
		public LangCache(LHLangs lang, SortedDictionary<int, string> values)
		{
			_lang = lang;
			var idx = 0;
			var entries = new List<string>();
			foreach (var pair in values)
			{
				if (pair.Key > idx)
				{
					for (var j = idx; j < pair.Key; j++)
					{
						entries.Add("NI" + j);
						idx++;
					}
				}

				entries.Add(pair.Value);
				idx++;
			}

			_entries = entries.ToArray();
		}

		public LangCache(LHLangs lang)
		{
			_lang = lang;
			_entries = UnityLangCacheFactory.Instance.ReadLangCache(lang);
		}

		public string GetStringByPosition(int index)
		{
			return T(index);
		}

		public int GetIdByPosition(int index)
		{
			if (index > 0 && index < _entries.Length)
			{
				return index;
			}

			return -1;
		}

		public int GetSize()
		{
			return _entries.Length;
		}

		public string T(long id)
		{
			// Index 0 and out-of-range ids return null instead of throwing.
			if (id > 0 && id < _entries.Length)
			{
				return _entries[id];
			}

			return null;
		}

		public LHLangs Lang
		{
			get { return _lang; }
		}

		public static LangCache Instance(LHLangs lang)
		{
			if (UnityLangCacheFactory.Instance.NeedsReset())
			{
				Clear();
			}
			return Caches.TryGetValueOrCreate(lang, () => new LangCache(lang));
		}

		public static LangCache Instance(LHLangs lang, SortedDictionary<int, string> entries)
		{
			if (UnityLangCacheFactory.Instance.NeedsReset())
			{
				Clear();
			}

			Caches[lang] = new LangCache(lang, entries);
			return Caches[lang];
		}

		public static void Clear(LHLangs? lang = null)
		{
			if (!lang.HasValue)
			{
				Caches.Clear();
				return;
			}

			if (Caches.TryGetValue(lang.Value, out var _))
			{
				Caches.Remove(lang.Value);
			}
		}
	}
}
