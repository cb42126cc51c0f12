using System;
using System.Globalization;

namespace TodoSoftware.Settings
{
    /// <summary>
    /// A setting's stored text and its type code, a name of System.TypeCode.
    /// </summary>
    public class SettingValue
    {
        #region Private
        #region Data declarations
        private readonly string value;
        #endregion

        #region Constructors
        private SettingValue(string typeCode, string value)
        {
            TypeCode = typeCode;
            this.value = value;
        }
        #endregion
        #endregion

        #region Public
        /// <summary>
        /// Throws where the type code is unknown or the text doesn't fit its type.
        /// </summary>
        public static SettingValue Parse(string typeCode, string value)
        {
            TypeCode code = (TypeCode)Enum.Parse(typeof(TypeCode), typeCode);
            Convert.ChangeType(value, code, CultureInfo.InvariantCulture);
            return new SettingValue(typeCode, value);
        }

        public string TypeCode { get; private set; }

        /// <summary>
        /// The stored text.
        /// </summary>
        public override string ToString()
        {
            return value;
        }
        #endregion
    }
}
