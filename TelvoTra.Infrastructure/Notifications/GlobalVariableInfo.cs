/*
 * Describes one global variable, with its id, name, initial value, value type and description, as
 * an undo-aware model stored in XML attributes and written to a binary stream. Setters go through
 * RollbackableModel.SetProperty, so edits are recorded only once SetupParent has supplied a
 * Rollbacker. BinarySerialize buffers the name and a type-dependent initial value, then writes
 * them as one object under UniId.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using SyvaRel;

namespace TelvoTra.Infrastructure.Notifications
{
    [Serializable]
    public class GlobalVariableInfo : RollbackableModel, IUniObject, IEquatable<GlobalVariableInfo>
    {
        private long _UniId;

        private String _VariableName;

        private String _InitialValue;

        private long _VariableType; // UNBOXING_TYPE

        private String _Description;

        /// <summary>
        /// 変数ID
        /// </summary>
        [XmlAttribute]
        public long UniId
        {
            get { return _UniId; }
            set
            {
                SetProperty(val => { _UniId = val; }, _UniId, value);
            }
        }

        /// <summary>
        /// 変数名
        /// </summary>
        [XmlAttribute]
        public String VariableName
        {
            get { return _VariableName; }
            set
            {
                SetProperty(val => { _VariableName = val; }, _VariableName, value);
            }
        }

        /// <summary>
        /// 初期値
        /// </summary>
        [XmlAttribute]
        public String InitialValue
        {
            get { return _InitialValue; }
            set
            {
                SetProperty(val => { _InitialValue = val; }, _InitialValue, value);
            }
        }

        /// <summary>
        /// 変数値の型
        /// </summary>
        [XmlAttribute]
        public long VariableType
        {
            get { return _VariableType; }
            set
            {
                SetProperty(val => { _VariableType = val; }, _VariableType, value);
            }
        }

        /// <summary>
        /// 説明
        /// </summary>
        [XmlAttribute]
        public String Description
        {
            get { return _Description; }
            set
            {
                SetProperty(val => { _Description = val; }, _Description, value);
            }
        }

        public GlobalVariableInfo()
        {
            // Rollbacker is still null here, so these defaults only set fields: no undo entries,
            // no change events and no dirty mark.
            UniId = Util.GenerateUniId(); ;
            VariableName = "";
            InitialValue = "";
            VariableType = (long)UNBOXING_TYPE.STRING;
            Description = "";
        }

        /// <summary>
        /// Reached through IEquatable, which generic equality comparers use. All five values must
        /// match, so two variables with the same name but different ids are unequal; object.Equals
        /// is not overridden.
        /// </summary>
        bool IEquatable<GlobalVariableInfo>.Equals(GlobalVariableInfo other)
        {
            return other != null &&
                UniId == other.UniId &&
                VariableName == other.VariableName &&
                InitialValue == other.InitialValue &&
                VariableType == other.VariableType &&
                Description == other.Description;
        }

        public void BinarySerialize(Stream fs)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ms.WriteProperty(UNIJID.GLOBAL_VARIABLE_NAME, this._VariableName);

                switch ((UNBOXING_TYPE)this._VariableType)
                {
                    case UNBOXING_TYPE.STRING:
                        {
                            ms.WriteProperty(UNIJID.GLOBAL_VARIABLE_INITIAL_VALUE, this._InitialValue);
                            break;
                        }
                    case UNBOXING_TYPE.NUMBER:
                        // Tries a long first, then a double, then falls back to the text: 42 is
                        // written as long 42, 4.5 as a double, and abc as the string.
                        if (Int64.TryParse(this._InitialValue, out long intValue))
                        {
                            ms.WriteProperty(UNIJID.GLOBAL_VARIABLE_INITIAL_VALUE, intValue);
                        }
                        else if (Double.TryParse(this._InitialValue, out double doubleValue))
                        {
                            ms.WriteProperty(UNIJID.GLOBAL_VARIABLE_INITIAL_VALUE, doubleValue);
                        }
                        else
                        {
                            ms.WriteProperty(UNIJID.GLOBAL_VARIABLE_INITIAL_VALUE, this._InitialValue);
                        }
                        break;
                    case UNBOXING_TYPE.DATE:
                        // The TryParse result is ignored; on failure dateTime holds
                        // DateTime.MinValue, and that value is written.
                        DateTime.TryParse(this._InitialValue, out DateTime dateTime);
                        ms.WriteProperty(UNIJID.GLOBAL_VARIABLE_INITIAL_VALUE, dateTime);
                        break;
                    default:
                        ms.WriteProperty(UNIJID.GLOBAL_VARIABLE_INITIAL_VALUE, this._InitialValue);
                        break;
                }

                fs.WriteObject(UNIJID.GLOBAL_VARIABLE, this._UniId, 1L, 0, ms);

            }
        }
        /// <summary>
        /// Zero never matches, even when UniId itself is zero.
        /// </summary>
        public bool UniIdExists(long uniId)
        {
            return uniId != 0 && this.UniId == uniId;
        }
        /// <summary>
        /// A null parent clears Rollbacker and stops the recording of edits.
        /// </summary>
        public void SetupParent(ProjectInfo parent)
        {
            Rollbacker = parent?.Rollbacker;
        }

    }
}
