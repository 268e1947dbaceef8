/*
 * Holds one problem found in a definition: where it occurs (file, table, view world, section,
 * field, line, range), how severe it is, its message and a list of solution texts. Two read-only
 * properties derive display text from the stored values. Equality and hashing compare values, so
 * two separately built instances with the same location, message and type count as the same
 * problem.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core {
    [LanronoSerializable]
    public class DefProblem {
        public enum ProblemSections {
            [LocalizedDescription("730#Datenbank")] DefDb,
            [LocalizedDescription("2556#Karte")] CardView,
            [LocalizedDescription("2555#Auswahl")] Selection,
            [LocalizedDescription("4873#Navigator")] Navigator,
            [LocalizedDescription("189#Eigenschaften")] Properties,
            [LocalizedDescription("1879#Katalog")] CatalogView,
            [LocalizedDescription("4651#Suche")] SearchView,
            [LocalizedDescription("4061#CAD")] CadView,
            [LocalizedDescription("4772#ERB")] ErbView,
            [LocalizedDescription("8703#Mobil")] MobileView,
            [LocalizedDescription("9391#Unterbew.")] UTransView,
            [LocalizedDescription("9392#Unterbew./Mobil")] UTransMobileView
        }

        public enum DefProblemType {
            Info,
            Warning,
            Error
        }

        public string FileLabel { get; set; }

        public int TableNo { get; set; }

        public string ViewWorld { get; set; }

        public ProblemSections Section { get; set; }

        public int? FieldPosition { get; set; }

        public int? FieldKenn { get; set; }

        public int? LineNr { get; set; }

        public int? TableNo2 { get; set; }

        public string Message { get; set; }

        public string RangeLabel { get; set; }

        public int? RangeId { get; set; }

        /// <summary>
        /// Solution is not compared in Equals or hashed, so problems that differ only in their
        /// solutions are equal.
        /// </summary>
        public List<string> Solution { get; set; }

        public DefProblemType ProblemType { get; set; }

        /// <summary>
        /// Joins the non-null parts with ", " only when something is already in the builder. For
        /// example, RangeLabel "R1", FieldKenn 5 and LineNr 3 give "R1, Feld Fid 5, Zeile 3". With
        /// only LineNr 3 the result is "Zeile 3", and with nothing set it is an empty string.
        /// </summary>
        public string ObjectDesc {
            get {
                StringBuilder b = new StringBuilder();
                if (null != RangeLabel) {
                    b.Append(RangeLabel);
                }
                if (FieldKenn.HasValue && b.Length > 0) {
                    b.Append(", ");
                }
                if (FieldKenn.HasValue) {
                    b.Append("Feld Fid " + FieldKenn.Value);
                }
                if (LineNr.HasValue && b.Length > 0) {
                    b.Append(", ");
                }
                if (LineNr.HasValue) {
                    b.Append("Zeile " + LineNr.Value);
                }
                // The table part gets no ", " separator and is glued directly with ">". For
                // example, LineNr 3 and TableNo2 7 give "Zeile 3>Tabelle 7".
                if (TableNo2.HasValue) {
                    b.Append(">Tabelle " + TableNo2);
                }
                return b.ToString();
            }
        }

        public string ObjectLabel { get; set; }

        public string ProblemImage {
            get {
                if (ProblemType == DefProblemType.Info) {
                    return "info";
                }
                if (ProblemType == DefProblemType.Warning) {
                    return "warning";
                }
                if (ProblemType == DefProblemType.Error) {
                    return "error";
                }
                // Reached only for a ProblemType value outside the three named members, such as an
                // integer cast to the enum.
                return "";
            }
        }

        public override bool Equals(object obj) {
            // The pattern test fails for null and for other types, so both return false here.
            if (!(obj is DefProblem dp2)) {
                return false;
            }
            try {
                return FileLabel == dp2.FileLabel
                       && TableNo == dp2.TableNo
                       && ViewWorld == dp2.ViewWorld
                       && Section == dp2.Section
                       && FieldPosition == dp2.FieldPosition
                       && FieldKenn == dp2.FieldKenn
                       && LineNr == dp2.LineNr
                       && TableNo2 == dp2.TableNo2
                       && Message == dp2.Message
                       && RangeLabel == dp2.RangeLabel
                       && RangeId == dp2.RangeId
                       && ProblemType == dp2.ProblemType
                       && ObjectDesc == dp2.ObjectDesc
                       && ObjectLabel == dp2.ObjectLabel
                       && ObjectLabel == dp2.ObjectLabel;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// XORs only a subset of the fields Equals compares, which keeps equal objects at equal
        /// hashes. Null and empty strings both contribute 0. Because every hashed property is
        /// settable, changing one after the object is stored in a hashed collection changes its
        /// hash.
        /// </summary>
        public override int GetHashCode() {
            return TableNo.GetHashCode()
                   ^ (string.IsNullOrEmpty(ViewWorld) ? 0 : ViewWorld.GetHashCode())
                   ^ Section.GetHashCode()
                   ^ (FieldPosition.HasValue ? FieldPosition.Value.GetHashCode() : 0)
                   ^ (FieldKenn.HasValue ? FieldKenn.Value.GetHashCode() : 0)
                   ^ (TableNo2.HasValue ? TableNo2.Value.GetHashCode() : 0)
                   ^ (RangeId.HasValue ? RangeId.Value.GetHashCode() : 0)
                   ^ ProblemType.GetHashCode()
                   ^ (string.IsNullOrEmpty(ObjectLabel) ? 0 : ObjectLabel.GetHashCode());
        }

        /// <summary>
        /// Two null references compare equal. A null on only one side gives false, either directly
        /// or through Equals rejecting null.
        /// </summary>
        public static bool operator ==(DefProblem dp1, DefProblem dp2) {
            return ReferenceEquals(null, dp1) ? ReferenceEquals(null, dp2) : dp1.Equals(dp2);
        }

        public static bool operator !=(DefProblem dp1, DefProblem dp2) {
            return !(dp1 == dp2);
        }
    }
}
