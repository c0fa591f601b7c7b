/*
 * Holds one stored-procedure argument: a name, a value, a type code and a direction. MySQL copies
 * each of these into a MySqlParameter and casts the two enum properties straight to MySqlDbType
 * and ParameterDirection, so the numbers below are exactly what the client library receives.
 * Nothing is checked or converted here, and a null value stays null.
 */
using MySql.Data.MySqlClient;

namespace TorleVio.Component.DataAccess.MySQL
{
    /// <summary>
    /// Definición de una clase con los parámetros que se van a utilizar en la consulta
    /// </summary>
    public class MySQLParameter
    {
        private string _vStrParamName;
        private object _vObjParamValue;
        /// <summary>
        /// Stored as a number; a parameter built with the empty constructor keeps 0, which is
        /// vDecimal.
        /// </summary>
        private vEnumMySqlDbType _vEnumMySqlDbType;
        private vEnumParameterDirection _vEnumParameterDirection;

        public string ParamName
        {
            get { return _vStrParamName; }
            set
            {
                _vStrParamName = value;
            }
        }

        public object ParamValue
        {
            get { return _vObjParamValue; }
            set
            {
                _vObjParamValue = value;
            }
        }

        //Tipo de dato de MySQl
        public enum vEnumMySqlDbType
        {
            /// <summary>
            /// Values are cast by number, not by name, so changing one changes the type sent for
            /// every parameter that uses that member.
            /// </summary>
            vBinary = 600,
            vBit = 16,
            vBlob = 252,
            vByte = 1,
            vDate = 10,
            vDateTime = 12,
            vDecimal = 0,
            vDouble = 5,
            vEnum = 247,
            vFloat = 4,
            vGeometry = 255,
            vGuid = 800,
            vInt16 = 2,
            vInt24 = 9,
            vInt32 = 3,
            vInt64 = 8,
            vLongBlob = 251,
            vLongtext = 751,
            vMediumBlob = 250,
            vMediumText = 750,
            vNewdate = 14,
            vNewDecimal = 246,
            vSet = 248,
            vString = 254,
            vText = 752,
            vTime = 11,
            vTimestamp = 7,
            vTinyBlob = 249,
            vTinyText = 749,
            vUByte = 501,
            vUInt16 = 502,
            vUInt24 = 509,
            vUInt32 = 503,
            vUInt64 = 508,
            vVarBinary = 601,
            vVarChar = 253,
            vVarString = 15,
            vYear = 13
        }

        public vEnumMySqlDbType EnumMySqlDbType
        {
            get { return _vEnumMySqlDbType; }
            set
            {
                _vEnumMySqlDbType = value;
            }
        }

        public enum vEnumParameterDirection
        {
            /// <summary>
            /// Cast by number to ParameterDirection; 0, the default of an unset field, matches none
            /// of these members.
            /// </summary>
            vInput = 1,
            vOutput = 2,
            vInputOutput = 3,
            vReturnValue = 6
        }

        public vEnumParameterDirection EnumParameterDirection
        {
            get { return _vEnumParameterDirection; }
            set
            {
                _vEnumParameterDirection = value;
            }
        }

        public MySQLParameter(string pParamName, object pParamValue, vEnumMySqlDbType pEnumMySqlDbType, vEnumParameterDirection pEnumMySqlParameterDirection)
        {
            _vObjParamValue = pParamValue;
            _vStrParamName = pParamName;
            _vEnumMySqlDbType = pEnumMySqlDbType;
            _vEnumParameterDirection = pEnumMySqlParameterDirection;
        }

        /// <summary>
        /// Leaves name and value null, type vDecimal and direction 0, so the properties need
        /// setting before the parameter reaches a command.
        /// </summary>
        public MySQLParameter()
        {
        }
    }
}
