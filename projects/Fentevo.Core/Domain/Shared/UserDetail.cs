using Fentevo.DomainMapper;

namespace Fentevo.Domain.Shared
{
    /// <summary>
    /// The personal fields below are marked encrypted and stored as binary blobs of up to 1024
    /// bytes. They are also exposed as XML attributes, so they appear in plain form in serialized
    /// output.
    /// </summary>
    [DBTable]
    [System.Xml.Serialization.XmlRoot]
    public class UserDetail : FentevoObject
    {
        /// <summary>
        ///     Gets or sets User's Unique Key.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [Property]
        public int UserId { get; set; }

        /// <summary>
        ///     Gets or sets the vatnumber.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [Property(IsEncrypted = true, ColumnType = "BinaryBlob", Length = 1024)]
        public string VATNumber { get; set; }

        /// <summary>
        ///     Gets or sets the emsonumber.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [Property(IsEncrypted = true, ColumnType = "BinaryBlob", Length = 1024)]
        public string EMSONumber { get; set; }

        /// <summary>
        ///     Gets or sets the social security number.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [Property(IsEncrypted = true, ColumnType = "BinaryBlob", Length = 1024)]
        public string SocialSecurityNumber { get; set; }

        /// <summary>
        ///     Gets or sets the permanent residence.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [Property(IsEncrypted = true, ColumnType = "BinaryBlob", Length = 1024)]
        public string PermanentResidence { get; set; }

        /// <summary>
        ///     Gets or sets the temporary residence.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [Property(IsEncrypted = true, ColumnType = "BinaryBlob", Length = 1024)]
        public string TemporaryResidence { get; set; }

        /// <summary>
        ///     Gets or sets the weight.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [Property(IsEncrypted = true, ColumnType = "BinaryBlob", Length = 1024)]
        public decimal Weight { get; set; }

        /// <summary>
        /// This copies only the personal fields. UserId and anything on the base object stay as
        /// they are, so a detail cannot be moved to another user this way. A null newValue throws
        /// before any field changes.
        /// </summary>
        public void Update(UserDetail newValue)
        {
            VATNumber = newValue.VATNumber;
            EMSONumber = newValue.EMSONumber;
            SocialSecurityNumber = newValue.SocialSecurityNumber;
            PermanentResidence = newValue.PermanentResidence;
            TemporaryResidence = newValue.TemporaryResidence;
            Weight = newValue.Weight;
        }
    }
}
