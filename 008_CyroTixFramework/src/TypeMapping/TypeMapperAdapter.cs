/*
 * Rewrites assembly-qualified type names, including generic arguments written as [[...]], by
 * handing each type name and assembly name to a subclass's MapType and splicing the result back
 * in. Map strips spaces and runs InternMap, which shares one position across recursive calls for
 * nested arguments. Where MapType returns null, only the type and assembly parts are kept and the
 * trailing parts are dropped. Filter does only that trimming.
 */
using System;

namespace CyroTix.Framework.TypeMapping
{
	public abstract class TypeMapperAdapter
	{
		public string Map(string typeName)
		{
			var pos = 0;
			typeName = typeName.Replace(" ", "");
			InternMap(ref typeName, ref pos, 0);

			return typeName;
		}

		/// <summary>
		/// The first top-level comma is stored in name and the second in typeEnd, while commas
		/// inside an open bracket are skipped. For "A`1[[B,BA,V=1]],AA,V=2" with MapType returning
		/// null, the nested call leaves "B,BA", and the outer call then passes "A`1[[B,BA]]" and
		/// "AA" to MapType.
		/// </summary>
		private void InternMap(ref string typeName, ref int pos, int subCount)
		{
			if (subCount > 20)
				throw new ArgumentException("too many subtypes in: " + typeName);

			var c = 0;
			var typeEnd = -1;
			var name = -1;
			var isInBracket = false;
			var typeStart = pos;
			while (true)
			{
				if (pos >= typeName.Length)
				{
					if (subCount > 0)
						throw new FormatException("type: " + typeName + " has an invalid format");
					if (typeEnd == -1)
						typeEnd = typeName.Length;

					var elem1 = name != -1 ? typeName.Substring(typeStart, name - typeStart) : typeName;
					var elem2 = name != -1 ? typeName.Substring(name + 1, typeEnd - name - 1) : "";

					var mappedType = MapType(elem1, elem2);
					if (mappedType == null)
						typeName = typeName.Substring(0, typeEnd);
					else
						typeName = mappedType;
					return;
				}

				var c2 = typeName[pos++];
				switch (c2)
				{
					case '[':
						if (!isInBracket)
							isInBracket = true;
						else
						{
							// A second '[' inside an open bracket starts a nested type; the
							// recursive call edits typeName and leaves pos just after that type's
							// closing ']'.
							InternMap(ref typeName, ref pos, subCount + 1);
						}
						continue;
					case ']':
						if (isInBracket)
						{
							isInBracket = false;
							continue;
						}

						// An unbracketed ']' ends a nested type, so the text from typeStart up to
						// this bracket is replaced and pos is moved past the ']' in the rewritten
						// string.
						if (typeEnd == -1)
							typeEnd = pos - 1;

						var typeString = typeName.Substring(typeStart, name - typeStart);
						var name2 = typeName.Substring(name + 1, typeEnd - name - 1);
						var type = MapType(typeString, name2);
						if (type == null)
						{
							typeName = typeName.Substring(0, typeEnd) +
							           typeName.Substring(pos - 1, typeName.Length - pos + 1);

							pos = typeEnd + 1;
						}
						else
						{
							typeName = typeName.Substring(0, typeStart) + type +
							           typeName.Substring(pos - 1, typeName.Length - pos + 1);

							pos = typeStart + type.Length + 1;
						}
						return;
					case ',':
						break;
					default:
						continue;
				}

				if (isInBracket)
					continue;

				if (c == 0)
					name = pos - 1;
				else if (c == 1)
					typeEnd = pos - 1;

				c++;
			}
		}

		protected abstract string MapType(string name, string assembly);

		public static string Filter(string typeName)
		{
			var pos = 0;
			InternFilter(ref typeName, ref pos);

			return typeName;
		}

		private static void InternFilter(ref string typeName, ref int pos, int subCount = 0)
		{
			if (subCount > 20)
				throw new ArgumentException("too many subtypes in: " + typeName);

			var c = 0;
			var typeEnd = -1;
			var isInBracket = false;

			while (true)
			{
				if (pos >= typeName.Length)
				{
					if (subCount > 0)
						throw new FormatException("type: " + typeName + " has an invalid format");

					if (typeEnd == -1)
						return;

					typeName = typeName.Substring(0, typeEnd);
					return;
				}

				var c2 = typeName[pos++];
				switch (c2)
				{
					case '[':
						if (!isInBracket)
							isInBracket = true;
						else
							InternFilter(ref typeName, ref pos, subCount + 1);
						continue;
					case ']':
						if (isInBracket)
						{
							isInBracket = false;
							continue;
						}

						if (typeEnd == -1)
							typeEnd = pos - 1;

						typeName = typeName.Substring(0, typeEnd) +
						           typeName.Substring(pos - 1, typeName.Length - pos + 1);

						pos = typeEnd + 1;
						return;
					case ',':
						break;
					default:
						continue;
				}

				if (!isInBracket)
				{
					if (c != 0 && c == 1)
						typeEnd = pos - 1;
					c++;
				}
			}
		}
	}
}
