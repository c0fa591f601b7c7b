/*
 * Holds one stored-procedure argument for SQL: a name, a value, a type code and a direction. SQL
 * casts the two enum properties straight to SqlDbType and ParameterDirection, so each number here
 * is what SqlClient receives. The four-argument constructor turns a null value into DBNull.Value,
 * while the setters store whatever they are given.
 */
using System;

namespace TorleVio.Component.DataAccess.SQLServer
{
    /// <summary>
    /// Definición de una clase con los parámetros que se van a utilizar en la consulta
    /// </summary>
    public class SQLParameter
    {
        private string _vStrParamName;
        private Object _vObjParamValue;
        private vEnumSqlDbType _vEnumSqlDbType;
        private vEnumParameterDirection _vEnumParameterDirection;

        public string ParamName {
            get { return _vStrParamName; }
            set {
                _vStrParamName = value;
            }
        }

        public Object ParamValue
        {
            get { return _vObjParamValue; }
            // Unlike the constructor, this setter does not turn null into DBNull.Value.
            set {
                _vObjParamValue = value;
            }
        }

        public enum vEnumSqlDbType
        {
            /// <summary>
            /// Cast by number to SqlDbType, so changing a value changes the type of every parameter
            /// that uses that member; the empty constructor leaves 0, which is BigInt.
            /// </summary>
            Binary = 1,
            Bit = 2,
            BigInt = 0,
            Char = 3,
            Date = 31,
            DateTime=4,
            Decimal = 5,
            DateTime2 = 33,
            DateTimeOffset = 34,
            vFloat = 6,
            Image = 7,
            Int = 8,
            Money = 9,
            NChar = 10,
            NText = 11,
            NVarChar = 12,
            Real = 13,
            SmallDateTime =15,
            SmallInt = 16,
            SmallMoney = 17,
            Structured = 30,
            Text = 18,
            Time = 32,
            Timestamp = 19,
            TinyInt = 20,
            Udt = 29,
            UniqueIdentifier = 14,
            VarBinary = 21,
            VarChar=22,
            Variant = 23,           
            Xml=25,
        }

        public vEnumSqlDbType EnumSqlDbType {
            get { return _vEnumSqlDbType; }
            set {                
                _vEnumSqlDbType = value;                
            }
        }

        public enum vEnumParameterDirection
        {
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

        public SQLParameter(string pParamName, object pParamValue, vEnumSqlDbType pEnumSqlDbType, vEnumParameterDirection pEnumSqlParameterDirection)
        {
            // A null argument is stored as DBNull.Value, so the parameter is sent as a database
            // NULL.
            _vObjParamValue = pParamValue == null ? DBNull.Value : pParamValue;
            _vStrParamName = pParamName;
            _vEnumSqlDbType = pEnumSqlDbType;            
            _vEnumParameterDirection = pEnumSqlParameterDirection;
        }

        /// <summary>
        /// Leaves name and value null, type BigInt and direction 0, which matches no
        /// vEnumParameterDirection member.
        /// </summary>
        public SQLParameter()
        {            
        }
    }
}
