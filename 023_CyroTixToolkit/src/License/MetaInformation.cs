namespace CyroTix.Toolkit.License
{
    using System;

    /// <summary>
    /// Provides meta information of a license.
    /// This information includes when the license was created
    /// the validity date of the license, the remarks about the license
    /// and who created the license.
    /// </summary>
    public class MetaInformation
    {
        /// <summary>
        /// Provides an empty constructor. Note that if you are going to serialize this
        /// structure into xml via XmlSerializer you should provide an empty constructor for 
        /// your class.
        /// </summary>
        public MetaInformation() { }
        /// <summary>
        /// Sets all the values except creation date time of the license
        /// </summary>
        /// <param name="validUntil">When does the license get expired</param>
        /// <param name="createdBy">Who generated this license</param>
        /// <param name="remarks">And some remarks</param>
        public MetaInformation(DateTime validUntil, string createdBy, string remarks, string branding)
        {
            // CreationDateTime is stamped in UTC at construction time; the five-argument overload
            // replaces it afterwards.
            ValidUntil = validUntil;
            CreatedBy = createdBy;
            Remarks = remarks;
            CreationDateTime = DateTime.UtcNow;
            Branding = branding;
        }

        /// <summary>
        /// Sets all the values of the license including the creation date
        /// </summary>
        /// <param name="validUntil">When does the license get expired</param>
        /// <param name="creationDate">When was the license created</param>
        /// <param name="createdBy">Who generated this license</param>
        /// <param name="remarks">And some remarks</param>
        public MetaInformation(DateTime validUntil, DateTime creationDate, string createdBy, string remarks, string branding)
            : this(validUntil, createdBy, remarks, branding)
        {

            // Runs after the chained constructor, so this value overwrites the UtcNow stamp.
            CreationDateTime = creationDate;
        }

        /// <summary>
        /// Date and time of the creating this license
        /// </summary>
        public DateTime CreationDateTime;
        /// <summary>
        /// What is the Expiry Date of this license? (in UTC)
        /// </summary>
        public DateTime ValidUntil;
        /// <summary>
        /// Who generated this license?
        /// </summary>
        public string CreatedBy;
        /// <summary>
        /// Some remarks
        /// </summary>
        public string Remarks;

        private string _branding;

        public string Branding
        {
            get
            {
                // Null and empty both read back as "lanrono", so a caller can never see an empty
                // branding; the setter still stores whatever it is given.
                if (String.IsNullOrEmpty(_branding))
                    return "lanrono";

                return _branding;
            }
            set { _branding = value; }
        }
    }
}
