namespace CyroTix.Selection.Common.Server.Data
{
    using System;
    using System.Xml.Serialization;

    using CyroTix.DbLayer.Lib;
    using CyroTix.DefLib.Access.FieldIdentifier;
    using CyroTix.Selection.Common.Components.Impl;
    using CyroTix.Toolkit.Enums;

    [Serializable]
    public class FilterData
    {
        public FilterData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterData"/> class.
        /// </summary>
        /// <param name="filterid">
        /// The filterid.
        /// </param>
        /// <param name="fieldIdentifier">
        /// The field identifier.
        /// </param>
        /// <param name="compareOperator">
        /// The compare operator.
        /// </param>
        /// <param name="compareValue">
        /// The compare value.
        /// </param>
        /// <param name="filterprio">
        /// The filterprio.
        /// </param>
        /// <param name="openBrackets">
        /// The open brackets.
        /// </param>
        /// <param name="closeBrackets">
        /// The closed brackets.
        /// </param>
        /// <param name="formula">
        /// The formula.
        /// </param>
        /// <param name="joinOperator">
        /// The join operator.
        /// </param>
        /// <param name="isPlaceholder">
        /// The is placeholder.
        /// </param>
        /// <param name="noCheckSelectionField">
        /// The no check selection field.
        /// </param>
        public FilterData(
            Guid filterid,
            UniqueLhFieldIdentifier fieldIdentifier,
            CompareOperators compareOperator,
            FilterComparisonObject compareValue,
            int filterprio,
            string openBrackets,
            string closeBrackets,
            string formula,
            JoinOperators joinOperator,
            bool isPlaceholder,
            bool noCheckSelectionField = false)
        {
            this.Id = filterid;

            // A null identifier is stored as null. Equals and GetPackageHashcode treat a
            // null FieldIdentifier as a valid value.
            this.FieldIdentifier = fieldIdentifier?.ToString();
            this.CompareOperator = compareOperator;
            this.CompareValue = compareValue;
            this.FilterPriority = filterprio;

            this.OpenBrackets = openBrackets;
            this.CloseBrackets = closeBrackets;
            this.JoinOperator = joinOperator;
            this.Formula = formula;
            this.IsPlaceholder = isPlaceholder;

            this.NoCheckSelectionField = noCheckSelectionField;
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the join operator.
        /// </summary>
        public JoinOperators JoinOperator { get; set; }

        /// <summary>
        /// Gets or sets the compare operator.
        /// </summary>
        public CompareOperators CompareOperator { get; set; }

        /// <summary>
        /// Gets or sets the compare value.
        /// </summary>
        [XmlElement("CompareValueObject")]
        public FilterComparisonObject CompareValue { get; set; }

        /// <summary>
        /// Gets or sets the compare value.
        /// </summary>
        [XmlElement(nameof(CompareValue))]
        public string CompareValueOldStringOnlyForDeserializationOfOldFiles
        {
            // This property exists for XML only. It reads and writes the element named
            // "CompareValue", while the object form uses "CompareValueObject".
            get => FilterComparisonObject.Create(this.CompareValue).CompareValue;
            set
            {
                // The old string form is used only when the object form has not already set
                // CompareValue, so in a file that has both elements, the object form wins.
                if (this.CompareValue == null)
                {
                    this.CompareValue = new FilterComparisonObject(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter priority.
        /// </summary>
        public int FilterPriority { get; set; }

        /// <summary>
        /// Gets or sets the field name.
        /// </summary>
        public string FieldIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the open brackets.
        /// </summary>
        public string OpenBrackets { get; set; }

        /// <summary>
        /// Gets or sets the close brackets.
        /// </summary>
        public string CloseBrackets { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is placeholder.
        /// </summary>
        public bool IsPlaceholder { get; set; }

        /// <summary>
        /// Gets or sets the formula.
        /// </summary>
        public string Formula { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether no check selection field.
        /// </summary>
        [XmlIgnore]
        public bool NoCheckSelectionField { get; set; }


        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var other = obj as FilterData;
            var equals = other != null && this.Id.Equals(other.Id);
            equals = equals && this.JoinOperator.Equals(other.JoinOperator);
            equals = equals && this.CompareOperator.Equals(other.CompareOperator);
            // CompareValue is compared null-safely, so a filter with a null CompareValue
            // can be used on either side.
            equals = equals && Equals(this.CompareValue, other.CompareValue);
            equals = equals && this.FilterPriority.Equals(other.FilterPriority);
            equals = equals && string.Equals(this.FieldIdentifier, other.FieldIdentifier);
            // For brackets and formula, null and empty strings count as equal.
            if (string.IsNullOrEmpty(this.OpenBrackets))
            {
                equals = equals && string.IsNullOrEmpty(other.OpenBrackets);
            }
            else
            {
                equals = equals && this.OpenBrackets.Equals(other.OpenBrackets);
            }

            if (string.IsNullOrEmpty(this.CloseBrackets))
            {
                equals = equals && string.IsNullOrEmpty(other.CloseBrackets);
            }
            else
            {
                equals = equals && this.CloseBrackets.Equals(other.CloseBrackets);
            }

            equals = equals && this.IsPlaceholder.Equals(other.IsPlaceholder);

            if (string.IsNullOrEmpty(this.Formula))
            {
                equals = equals && string.IsNullOrEmpty(other.Formula);
            }
            else
            {
                equals = equals && this.Formula.Equals(other.Formula);
            }

            equals = equals && this.NoCheckSelectionField.Equals(other.NoCheckSelectionField);
            return equals;
            
        }

        /// <summary>
        /// The get hash code.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Id is XORed on top of the package hash, so two filters that differ only in Id still
            // produce different full hashes. The package hash leaves Id out.
            return this.Id.GetHashCode() ^ this.GetPackageHashcode();
        }

        /// <summary>
        /// Get the packagehashcode of filterdata
        /// </summary>
        public int GetPackageHashcode()
        {
            // Null strings hash as "" so that they match the null-or-empty rule in Equals. An
            // empty string and null give the same hash.
            return
                this.JoinOperator.GetHashCode() ^
                this.CompareOperator.GetHashCode() ^
                (this.CompareValue == null ? "".GetHashCode() : this.CompareValue.GetHashCode()) ^
                this.FilterPriority.GetHashCode() ^
                (this.FieldIdentifier == null ? "".GetHashCode() : this.FieldIdentifier.GetHashCode()) ^
                (this.OpenBrackets == null ? "".GetHashCode() : this.OpenBrackets.GetHashCode()) ^
                (this.CloseBrackets == null ? "".GetHashCode() : this.CloseBrackets.GetHashCode()) ^
                this.IsPlaceholder.GetHashCode() ^
                (this.Formula == null ? "".GetHashCode() : this.Formula.GetHashCode()) ^ this.NoCheckSelectionField.GetHashCode();
        }
    }
}
