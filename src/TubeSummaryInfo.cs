/*
 * Holds the summary record of one sample tube and keeps its change counter in step with edits.
 * Most setters store the value and then call TimeStamp.Modify, but TubeType, Volume, EventCount
 * and ClearRealtion do not. The whole record serializes except the TimeStamp. OnDeserialized
 * rebuilds the TimeStamp and fills in defaults for fields that older saved records lack. Copy and
 * the copy constructor move every data field, including the UID, without touching the target's
 * TimeStamp or AuditInfo.
 */
using System;
using Compute;
using CMN_Patterns.TimeStamp;
using System.Runtime.Serialization;


namespace VelbeFen
{
    [Serializable]
    public class TubeSummaryInfo : ITimeStamp
    {
        private string m_Name;
        private string m_FileName;
        private string m_UID;
        private bool m_IsEmptyEvent;
        /// <summary>
        /// Capture time is kept as text in the invariant "yyyy-MM-dd HH:mm:ss" form. The DateTime
        /// property converts it both ways, and an empty string means no time.
        /// </summary>
        private string m_DateTime;
        private short m_CRCCode;
        private bool m_IsRecord;
        private string m_SampleNO;

        /// <summary>
        /// OptionalField lets records saved before this field existed still load, with the value
        /// left at zero.
        /// </summary>
        [OptionalField(VersionAdded = 1)]
        private float m_Volume;
        //事件数
        [OptionalField(VersionAdded = 2)]
        private long m_EventCount;

        private TubeType m_tubeType;

        /// <summary>
        /// Older records load with 0 here, and OnDeserialized also forces 0 whenever the relation
        /// text is missing.
        /// </summary>
        [OptionalField(VersionAdded = 3)]
        private long m_parameterTimeStamp;


        /// <summary>
        /// This field is not saved, so it stays null after deserialization until OnDeserialized
        /// creates a new one.
        /// </summary>
        [NonSerialized]
        private TimeStamp m_TimeStamp = new TimeStamp();
        public TimeStamp TimeStamp
        {
            get { return m_TimeStamp; }
        }

        [OptionalField(VersionAdded = 3)]
        private string m_parameterRelation = string.Empty;

        /// <summary>
        /// Deserialization skips field initializers, so the non-serialized TimeStamp must be
        /// recreated here before any setter calls Modify.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            m_TimeStamp = new TimeStamp();

            // A null relation means the record was saved before these fields existed, so both
            // relation fields are reset together to stay consistent.
            if (m_parameterRelation == null)
            {
                m_parameterRelation = string.Empty;
                m_parameterTimeStamp = 0;
            }

            // Records saved without this field deserialize it as null, and a fresh instance means
            // callers never receive null.
            if (AuditInfo == null)
                AuditInfo = new AuditInfo();
        }

        public AuditInfo AuditInfo = new AuditInfo();

        #region constructor

        /// <summary>
        /// Every instance built this way gets a fresh GUID as its UID, so two default-built records
        /// never share an id.
        /// </summary>
        public TubeSummaryInfo()
        {
            m_Name = string.Empty;
            m_FileName = string.Empty;
            m_UID = Guid.NewGuid().ToString();
            m_IsEmptyEvent = false;
            m_CRCCode = 0;
            m_DateTime = string.Empty;
            m_IsRecord = false;
            m_tubeType = TubeType.Normal;
            m_SampleNO = string.Empty;
            m_Volume = 0;
            m_EventCount = 0;

            m_parameterRelation = string.Empty;
            m_parameterTimeStamp = 0;
        }

        /// <summary>
        /// Field initializers still give this copy its own TimeStamp and AuditInfo. A null source
        /// makes Copy throw.
        /// </summary>
        public TubeSummaryInfo(TubeSummaryInfo tubeSummaryInfo)
        {
            Copy(tubeSummaryInfo);
        }

        ~TubeSummaryInfo()
        {
        }

        #endregion

        #region function 

        /// <summary>
        /// Fields are written directly rather than through the setters, so the target's TimeStamp
        /// is not modified. The UID is copied as well, so both records report the same id, while
        /// AuditInfo is left as it was.
        /// </summary>
        public void Copy(TubeSummaryInfo tubeSummaryInfo)
        {
            m_Name = tubeSummaryInfo.Name;
            m_FileName = tubeSummaryInfo.FileName;
            m_UID = tubeSummaryInfo.UID;
            m_IsEmptyEvent = tubeSummaryInfo.IsEmptyEvent;
            m_CRCCode = tubeSummaryInfo.CRCCode;
            m_DateTime = tubeSummaryInfo.m_DateTime;
            m_IsRecord = tubeSummaryInfo.m_IsRecord;
            m_tubeType = tubeSummaryInfo.m_tubeType;
            m_SampleNO = tubeSummaryInfo.m_SampleNO;
            m_Volume = tubeSummaryInfo.m_Volume;
            m_EventCount = tubeSummaryInfo.m_EventCount;
            m_parameterRelation = tubeSummaryInfo.ParameterRelation;
            m_parameterTimeStamp = tubeSummaryInfo.ParameterTimeStamp;
        }

        public virtual void Dispose()
        {
        }

        #endregion

        #region property

        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;

                m_TimeStamp.Modify();
            }
        }

        public string FileName
        {
            get { return m_FileName; }
            set
            {
                m_FileName = value;

                m_TimeStamp.Modify();
            }
        }

        public string UID
        {
            get { return m_UID; }
            set
            {
                m_UID = value;

                m_TimeStamp.Modify();
            }

        }

        public bool IsEmptyEvent
        {
            get { return m_IsEmptyEvent; }
            set
            {
                m_IsEmptyEvent = value;

                m_TimeStamp.Modify();
            }
        }


        /// <summary>
        /// Only FCS reads as true, so an Import tube reads false. Setting false turns either FCS or
        /// Import into Normal.
        /// </summary>
        public bool IsFCSImport
        {
            get
            {
                if (m_tubeType == TubeType.FCS)
                    return true;
                else return false;
            }
            set
            {
                if (value)
                    m_tubeType = TubeType.FCS;
                else
                    m_tubeType = TubeType.Normal;

                m_TimeStamp.Modify();
            }
        }

        public DateTime DateTime
        {
            get
            {
                DateTime t = DateTime.MinValue;
                // On empty or unparsable text, TryParse leaves t at DateTime.MinValue, so callers
                // get MinValue to mean no time.
                DateTime.TryParse(m_DateTime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out t);

                return t;
            }
            set
            {
                // MinValue is stored as an empty string to match the getter. The format drops
                // fractional seconds, so a value read back can differ from the one set.
                if (value != DateTime.MinValue)
                    m_DateTime = value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                else
                    m_DateTime = string.Empty;

                m_TimeStamp.Modify();
            }
        }

        public string SampleNO
        {
            get { return m_SampleNO; }
            set
            {
                m_SampleNO = value;

                m_TimeStamp.Modify();
            }
        }


        public short CRCCode
        {
            get { return m_CRCCode; }
            set
            {
                m_CRCCode = value;

                m_TimeStamp.Modify();
            }
        }

        public bool IsRecord
        {
            get { return m_IsRecord; }
            set
            {
                m_IsRecord = value;

                m_TimeStamp.Modify();
            }
        }

        public TubeType TubeType
        {
            get { return m_tubeType; }
            // This setter makes no Modify call, and the same holds for Volume and EventCount.
            set
            {
                m_tubeType = value;
            }
        }

        public float Volume
        {
            get { return m_Volume; }
            set
            {
                m_Volume = value;
            }
        }

        public long EventCount
        {
            get { return m_EventCount; }
            set
            {
                m_EventCount = value;
            }
        }

        public string ParameterRelation
        {
            get { return m_parameterRelation; }
            set
            {
                m_parameterRelation = value;

                m_TimeStamp.Modify();
            }
        }

        public long ParameterTimeStamp
        {
            get { return m_parameterTimeStamp; }
            set
            {
                m_parameterTimeStamp = value;

                m_TimeStamp.Modify();
            }
        }


        #endregion

        #region method

        /// <summary>
        /// Both relation fields are cleared without calling Modify, unlike the ParameterRelation
        /// and ParameterTimeStamp setters.
        /// </summary>
        public void ClearRealtion()
        {
            m_parameterRelation = string.Empty;
            m_parameterTimeStamp = 0;
        }

        #endregion
    }
}
