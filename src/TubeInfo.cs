/*
 * Models one acquisition tube: TubeInfo holds run metadata, signal and custom-signal lists, height
 * and area compensation objects, record criteria and the recorded event sections, while
 * FormulaInfo parses and prints a formula of the form (A op B) op constant. Most TubeInfo setters
 * call Modify on a non-serialized TimeStamp, so other code can see that the tube changed; the
 * Set... methods and a few properties skip that call. CopyAttribute and Copy rebuild signals,
 * compensation and cytometer settings through copy constructors, and either drop or clone the
 * event data. Concentration is derived on demand by CalcConcentration from EventCount and Volume,
 * and Release hands the event sections to the compute engine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using CMN_Patterns.TimeStamp;
using Compute;
using CTG_Cytometer_RDC;
using CTG_Signal_RDC;

namespace VelbeFen
{
    /// <summary>
    /// Holds two signal names joined by OperatorAB, whose result is combined with ConstNumber by
    /// OperatorC; ConvertFromString fills these properties and ToString writes them back in the
    /// same spaced layout.
    /// </summary>
    public class FormulaInfo
    {
        #region AB Params

        public string SignalNameA { get; set; }
        public OperatorType OperatorAB { get; set; }
        public string SignalNameB { get; set; }

        #endregion

        #region C Params

        public OperatorType OperatorC { get; set; }
        /// <summary>
        /// Kept as the raw token from the parsed text; it is never converted to a number here, and
        /// the only check is that it is non-empty.
        /// </summary>
        public string ConstNumber { get; set; }

        #endregion

        /// <summary>
        /// These four symbols are the only tokens GetOperator(string) maps to an operator, by exact
        /// ordinal match, so in parsed text an operator must stand alone between spaces.
        /// </summary>
        public static readonly string OperatorAdd = "+";
        public static readonly string OperatorSub = "-";
        public static readonly string OperatorMul = "*";
        public static readonly string OperatorDiv = "/";

        public FormulaInfo()
        {
        }

        public override string ToString()
        {
            // Example: A "FSC", ADD, B "SSC", MUL and "2" give "(FSC + SSC) * 2", which
            // ConvertFromString reads back to the same values; a NONE operator prints as an empty
            // string and leaves a double space.
            return "(" + SignalNameA + " " + GetOperator(OperatorAB) + 
                " " + SignalNameB + ") " +
                GetOperator(OperatorC) + " " + ConstNumber;
        }

        public string GetOperator(OperatorType type)
        {
            if (type == OperatorType.ADD)
            {
                return OperatorAdd;
            }
            else if (type == OperatorType.SUB)
            {
                return OperatorSub;
            }
            else if (type == OperatorType.MUL)
            {
                return OperatorMul;
            }
            else if (type == OperatorType.DIV)
            {
                return OperatorDiv;
            }
            else
            {
                // Any other value, including NONE, maps to an empty string.
                return string.Empty;
            }
        }

        public OperatorType GetOperator(string type)
        {
            if (type == OperatorAdd)
            {
                return OperatorType.ADD;
            }
            else if (type == OperatorSub)
            {
                return OperatorType.SUB;
            }
            else if (type == OperatorMul)
            {
                return OperatorType.MUL;
            }
            else if (type == OperatorDiv)
            {
                return OperatorType.DIV;
            }
            else
            {
                // Every other token, including parts of signal names, yields NONE; the parser
                // relies on this to tell operators from names.
                return OperatorType.NONE;
            }
        }

        /// <summary>
        /// Parses the text into this instance and returns true only when both names and the
        /// constant are non-empty and both operators are known. Properties are assigned before the
        /// final check, so a false result from CheckParasValid still leaves them overwritten.
        /// </summary>
        public bool ConvertFromString(string formula)
        {
            // An empty formula is rejected before any property is touched.
            if (formula == string.Empty)
            {
                return false;
            }

            // Only the first '(' and the last ')' are blanked, turning them into separators; any
            // other parentheses stay inside the tokens.
            int nIndexBegin = formula.IndexOf('(');
            int nIndexEnd = formula.LastIndexOf(')');
            char[] charArray = formula.ToCharArray();
            //Replace "()" to " "
            if (nIndexBegin >= 0)
            {
                charArray[nIndexBegin] = ' ';
            }
            if (nIndexEnd >= 0)
            {
                charArray[nIndexEnd] = ' ';
            }
            string strContent = new string(charArray);

            // Splitting on spaces with empty entries removed collapses repeated spaces: "(A + B) *
            // 2" becomes " A + B  * 2" and then the five tokens A, +, B, *, 2.
            var arrayToken = strContent.Split(new[] { " " },
                StringSplitOptions.RemoveEmptyEntries);

            int nCount = arrayToken.GetLength(0);
            // Five tokens is the case where each signal name is one word; positions 1 and 3 are
            // taken as operators without a check here, and CheckParasValid rejects them later if
            // they map to NONE.
            if (nCount == 5)
            {
                //不带 ()
                MakeSignalWidthValid(ref arrayToken[0]);
                SignalNameA = arrayToken[0];
                OperatorAB = GetOperator(arrayToken[1]);
                MakeSignalWidthValid(ref arrayToken[2]);
                SignalNameB = arrayToken[2];
                OperatorC = GetOperator(arrayToken[3]);
                ConstNumber = arrayToken[4];
            }
            else if (nCount > 5)
            {
                //( A ± B ) × Const //6
                List<int> listOperatorIndex = new List<int>();
                // More than five tokens means a name contains spaces. Example: "(FSC H + SSC H) *
                // 2" yields FSC, H, +, SSC, H, *, 2; operators are found at indices 2 and 5, so A
                // becomes "FSC H", B becomes "SSC H" and the constant "2".
                for (int i = 0; i < nCount; ++i)
                {
                    var type = GetOperator(arrayToken[i]);
                    if (type != OperatorType.NONE)
                    {
                        listOperatorIndex.Add(i);
                    }
                }

                // Exactly two operator tokens are required, so a name part that is itself a lone
                // "+", "-", "*" or "/" makes this formula fail, and the second must be followed by
                // the constant.
                if (listOperatorIndex.Count == 2 && listOperatorIndex[1] < nCount - 1)
                {
                    int nIndexFirstOperator = listOperatorIndex[0];
                    int nIndexSecondOperator = listOperatorIndex[1];

                    string strA = string.Empty;
                    // Name parts before the first operator are rejoined with single spaces, so
                    // runs of spaces in the input are not preserved.
                    for (int i = 0; i < nIndexFirstOperator; ++i)
                    {
                        if (!string.IsNullOrEmpty(strA))
                        {
                            strA += " ";
                        }

                        strA += arrayToken[i];
                    }

                    MakeSignalWidthValid(ref strA);
                    SignalNameA = strA;

                    string strB = string.Empty;
                    for (int j = nIndexFirstOperator + 1;
                        j < nIndexSecondOperator; ++j)
                    {
                        if (!string.IsNullOrEmpty(strB))
                        {
                            strB += " ";
                        }

                        strB += arrayToken[j];
                    }

                    MakeSignalWidthValid(ref strB);
                    SignalNameB = strB;

                    OperatorAB = GetOperator(arrayToken[nIndexFirstOperator]);
                    OperatorC = GetOperator(arrayToken[nIndexSecondOperator]);
                    // The constant is always the last token; any tokens between the second
                    // operator and the last token are dropped.
                    ConstNumber = arrayToken[nCount - 1];
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Fewer than five tokens cannot hold two names, two operators and a constant.
                return false;
            }

            return CheckParasValid();
        }

        /// <summary>
        /// Shared final check for both parse paths; it decides the return value of
        /// ConvertFromString.
        /// </summary>
        private bool CheckParasValid()
        {
            if (string.IsNullOrEmpty(SignalNameA) ||
                string.IsNullOrEmpty(SignalNameB) ||
                string.IsNullOrEmpty(ConstNumber) ||
                OperatorAB == OperatorType.NONE ||
                OperatorC == OperatorType.NONE)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Normalizes any width signal to the plain name "Width", ignoring case: "width" and
        /// "FSC-Width" both become "Width", while "FSC-Widths" is left as it is.
        /// </summary>
        private void MakeSignalWidthValid(ref string signalName)
        {
            if (string.Equals(signalName, "Width",
                    StringComparison.OrdinalIgnoreCase) ||
                signalName.EndsWith("-Width",
                    StringComparison.OrdinalIgnoreCase))
            {
                signalName = "Width";
            }
        }
    }

    /// <summary>
    /// Groups a set type with tube object IDs and the plot, gate and statistics view IDs selected
    /// for it. As a struct with auto-properties, a default value has every list null, so callers
    /// must assign them before use.
    /// </summary>
    public struct SetTubeInfo
    {
        public SetTubeType Type { get; set; }
        public List<UInt32> SetTubeObjectID { get; set; }
        public List<UInt32> PreviousOwnedTubeObjectIDList { get; set; }
        public List<string> ListSelectedPlotViewID { get; set; }
        public List<string> ListSelectedGateViewID { get; set; }
        public List<string> ListSelectedStatisticsViewID { get; set; }
    }

	/// <summary>
	/// Serializable record of one tube. Fields marked NonSerialized, the TimeStamp and the computed
	/// concentration, are not written and come back as default values after binary deserialization.
	/// </summary>
	[Serializable]
	public class TubeInfo : ITimeStamp
	{
	    /// <summary>
	    /// True for new instances; only Copy transfers it from another tube, CopyAttribute leaves
	    /// it as it was.
	    /// </summary>
	    private bool m_IsFollow = true;

	    /// <summary>
	    /// 导入FCS附加参数, 该值两两匹配, 用于展示FCS导入的附加信息，并且还原FCS格式
	    /// </summary>
	    List<AppendInfo> m_ListAppendHistory = new List<AppendInfo>();

        /// <summary>
        /// Binary deserialization runs neither constructors nor field initializers, so without this
        /// the TimeStamp would stay null and every setter calling Modify would fail; ByteOrderFlag
        /// is also reset to true on each load, whatever value was saved.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            m_TimeStamp = new TimeStamp();
            m_ByteOrderFlag = true;
        }
        [NonSerialized]
	    TimeStamp m_TimeStamp = new TimeStamp(); 
		/// <summary>
		/// Holds the recorded events in sections; EventCount and Capacity sum over it, and Copy
		/// either clones it or replaces it with an empty list.
		/// </summary>
		VListEventSection m_ListEventSection;


		string m_UID;										//试管UID
		string m_Name;										//试管名称
		/// <summary>
		/// Kept as text in the invariant form written by BeginTime; an empty string reads back as
		/// DateTime.MinValue.
		/// </summary>
		string m_BeginTime;									//开始时间 2017-11-08 17:50:41
		string m_EndTime;									//结束时间 2017-11-08 17:51:17
		string m_Date;										//试管创建日期 2017-11-08
        int m_Parameters;                                   //参数个数
		string m_Experiment;								//实验编号
		string m_Project;									//项目名称
		string m_Operator;									//操作员
		string m_Institution;								//机构
		string m_DataFile;									//数据文件
		string m_Cytometer;									//流式细胞计
		string m_SampleNo;									//样本编号
		string m_SampleSource;								//样本来源
		string m_System;									//系统版本
		string m_Cells;										//细胞类型
		/// <summary>
		/// Total, Lost and Abort are plain counters set from outside; both copy methods set them to
		/// zero unless events are copied.
		/// </summary>
		long m_Total;										//总数事件(流经事件)
		long m_Lost;										//丢失事件
		long m_Abort;										//终止事件
		string m_Trigger;									//收集事件的Gate名称
		string m_Comment;									//注释
		int m_Gate;											//门限
		string m_Gating;									//门限
        string m_location;                                  //板子位置，用于FCS数据
        string m_plateID;                                   //板子号，用于FCS数据

	    List<CustomSignalInfo> m_ListCustomSignal =
	        new List<CustomSignalInfo>();
	    List<SignalInfo> m_ListSignal;									//Signal

        CytometerInfo m_CytometerInfo;									//CytometerInfo
		string m_Remarks;									//备注信息
        bool m_IsRecord;                                    //是否录制过数据
		CompensationInfo m_CompensationInfoHeight;     //HEIGHT补偿矩阵
        CompensationInfo m_CompensationInfoArea;       //AREA补偿矩阵
		Boolean m_bUsingCompensation;						//补偿矩阵是否启用
		Boolean m_bAHCompSync;								//是否同时补偿H和A
		TubeType m_tubeType;  								//试管类型，正常试管和加载的FCS文件
        float m_Volume;	            //采集用样体积									
        /// <summary>
        /// Not serialized, so it reads 0 after loading until CalcConcentration runs again.
        /// </summary>
        [NonSerialized]
        float m_Concentration;       //计算后的样本密度
		float m_DurationTimeS;                                  //采集持续时间

        /// <summary>
        /// The setter does not mark the timestamp, unlike most metadata setters.
        /// </summary>
        public float DurationTimeS
	    {
	        get { return m_DurationTimeS; }
            set { m_DurationTimeS = value; }
	    } //采集时长
	    /// <summary>
	    /// Getter and setter pass the list by reference; CopyAttribute and Copy without data
	    /// replace it with a new empty list.
	    /// </summary>
	    public List<AppendInfo> ListAppendHistory { get { return m_ListAppendHistory; } set { m_ListAppendHistory = value; } }
        public TimeStamp TimeStamp
        {
            get { return m_TimeStamp; }
        }

        /// <summary>
        /// The getter hands out the live list; the setter keeps the same list instance and refills
        /// it with copies made by the CustomSignalInfo copy constructor, without marking the
        /// timestamp.
        /// </summary>
        public List<CustomSignalInfo> ListCustomSignal
	    {
	        get
	        {
	            return m_ListCustomSignal;
	        }
	        set
	        {
	            List<CustomSignalInfo> listSource = new List<CustomSignalInfo>(value);
	            m_ListCustomSignal.Clear();
	            foreach (CustomSignalInfo info in listSource)
	            {
	                m_ListCustomSignal.Add(new CustomSignalInfo(info));
	            }
	        }
	    }

	    /// <summary>
	    /// Record criteria: an event count, a gate name and UID, and a time in seconds, each with a
	    /// Use flag. Copy transfers all six, while CopyAttribute leaves them unchanged.
	    /// </summary>
	    public int RecordCriteriaEventCount { get; set; }
        public bool UseRecordCriteriaEventCount { get; set; }
        public string CriteriaGateName { get; set; }
        public string CriteriaGateNameUID { get; set; }


        public int RecordCriteriaTime_Second { get; set; }
	    public bool UseRecordCriteriaTime { get; set; }

		public string Location
		{
            get { return m_location; }
            set
		    {
		        m_location = value;
                // Both copy methods clear the location, while PlateID is left untouched by them.
                m_TimeStamp.Modify();
            }
        }

        public string PlateID
        {
            get { return m_plateID; }
            set
            {
                m_plateID = value;
                m_TimeStamp.Modify();
            }
        }

        /// <summary>
        /// Set to true by its initializer and again by OnDeserialized; only the property reads or
        /// writes it.
        /// </summary>
        bool m_ByteOrderFlag = true;
        public bool ByteOrderFlag { get { return m_ByteOrderFlag; } set { m_ByteOrderFlag = value; } }

        /// <summary>
        /// Each new tube gets a fresh GUID as UID, empty strings for most text fields, zero
        /// counters, empty signal, event and append lists, and new height and area compensation
        /// objects.
        /// </summary>
        public TubeInfo()
        {
            m_UID = Guid.NewGuid().ToString();
            m_Name = string.Empty;
            m_ListEventSection = new VListEventSection();
            m_ListSignal = new List<SignalInfo>();
            m_CytometerInfo = new CytometerInfo();
            m_TimeStamp = new TimeStamp();
            m_BeginTime = string.Empty;
            m_EndTime = string.Empty;
            m_Date = string.Empty;
            m_Parameters = 0;
            m_Experiment = string.Empty;
            m_Project = string.Empty;
            m_Operator = string.Empty;
            m_Institution = string.Empty;
            m_DataFile = string.Empty;
            m_Cytometer = string.Empty;
            m_SampleNo = string.Empty;
            m_SampleSource = string.Empty;
            m_System = string.Empty;
            m_Cells = string.Empty;
            m_Total = 0;
            m_Lost = 0;
            m_Abort = 0;
            m_Trigger = string.Empty;
            m_Comment = string.Empty;
            m_Gate = 0;
            m_Gating = string.Empty;
            m_Remarks = string.Empty;
            m_IsRecord = false;
            m_tubeType = TubeType.Normal;

            m_CompensationInfoHeight = new CompensationInfo(1);
            m_CompensationInfoArea = new CompensationInfo(1);
            m_bUsingCompensation = false;
            m_bAHCompSync = false;
            //V2.0 新加的
            m_Volume = 0.0f;
            m_Concentration = 0.0f;
            // Record criteria start from the defaults in VelbeFen_PublicDefines, with both Use
            // flags off.
            RecordCriteriaEventCount = VelbeFen_PublicDefines.DefaultCollectEventCount;
            UseRecordCriteriaEventCount = false;

            CriteriaGateName = string.Empty;
            CriteriaGateNameUID = string.Empty;
            
	        RecordCriteriaTime_Second =
                VelbeFen_PublicDefines.DefaultCollectEventTime_Second;
	        UseRecordCriteriaTime = false;

            m_ListAppendHistory = new List<AppendInfo>();
            m_DurationTimeS = 0.0f;

		    m_location = string.Empty;
        }

        /// <summary>
        /// 只拷贝属性，包括signal列表(值拷贝)
        /// </summary>
        /// <param name="tubeInfo"></param>
        public void CopyAttribute(TubeInfo tubeInfo)
        {
            // Takes settings from tubeInfo but leaves this tube without data: UID, record
            // criteria, IsFollow and PlateID stay as they were, counters, volume, concentration
            // and duration go to zero, and event sections and append history become new empty
            // lists. Begin, end and date text are still copied, unlike Copy without data.
            m_Name = tubeInfo.Name;
            // CytometerInfo, both compensation objects and each signal are rebuilt through their
            // copy constructors rather than shared by reference with tubeInfo.
            m_CytometerInfo = new CytometerInfo(tubeInfo.CytometerInfo);
            
            m_BeginTime = tubeInfo.m_BeginTime;
            m_EndTime = tubeInfo.m_EndTime;
            m_Date = tubeInfo.m_Date;
            m_Parameters = tubeInfo.Parameters;
            m_Experiment = tubeInfo.Experiment;
            m_Project = tubeInfo.Project;
            m_Operator = tubeInfo.Operator;
            m_Institution = tubeInfo.Institution;
            m_DataFile = tubeInfo.DataFile;
            m_Cytometer = tubeInfo.Cytometer;
            m_SampleNo = tubeInfo.SampleNo;
            m_SampleSource = tubeInfo.SampleSource;
            m_System = tubeInfo.System;
            m_Cells = tubeInfo.Cells;
            //复制的时候将CopyData所有的数据信息都尽可能修改为0，代表Copy后CopyData的试管为空
            m_Total = 0;
            m_Lost = 0;
            m_Abort = 0;
            m_Trigger = tubeInfo.Trigger;
            m_Comment = tubeInfo.Comment;
            m_Gate = tubeInfo.Gate;
            m_Gating = tubeInfo.Gating;
            m_Remarks = tubeInfo.Remarks;
            m_IsRecord = tubeInfo.IsRecord;
            m_tubeType = tubeInfo.TubeType;

            m_Volume = 0.0f;
            m_Concentration = 0.0f;

            m_CompensationInfoHeight = new CompensationInfo(tubeInfo.m_CompensationInfoHeight);
            m_CompensationInfoArea = new CompensationInfo(tubeInfo.m_CompensationInfoArea);
            m_bUsingCompensation = tubeInfo.UseCompensation;
            m_bAHCompSync = tubeInfo.AHCompSync;

            // New lists are created rather than cleared, so a caller still holding the old
            // ListSignal or ListCustomSignal keeps the old contents.
            m_ListSignal = new List<SignalInfo>(tubeInfo.ListSignal.Count);
            foreach (SignalInfo signalInfo in tubeInfo.ListSignal)
            {
                m_ListSignal.Add(new SignalInfo(signalInfo));
            }
            m_ListCustomSignal = new List<CustomSignalInfo>();
            foreach (CustomSignalInfo customSignalInfo in tubeInfo.ListCustomSignal)
            {
                m_ListCustomSignal.Add(new CustomSignalInfo(customSignalInfo));
            }

            //去除绑定真实数据
            m_ListEventSection = new VListEventSection();
            m_ListAppendHistory = new List<AppendInfo>();
            m_DurationTimeS = 0.0f;
		    m_location = string.Empty;

            // Marked modified once, after all fields are set, because the direct field writes
            // above do not mark it.
            m_TimeStamp.Modify();
        }

        /// <summary>
        /// 拷贝属性和signal列表
        /// </summary>
        /// <param name="tubeInfo">被拷贝的对象</param>
        /// <param name="bCopyData">true:事件一同拷贝;false:不拷贝事件。</param>
        public void Copy(TubeInfo tubeInfo, Boolean bCopyData)
        {
            // Copies the same settings as CopyAttribute plus record criteria and IsFollow;
            // SampleNo, UID and PlateID are not taken from tubeInfo, and the location is cleared.
            // Begin, end and date text, counters, volume, concentration, duration and append
            // history move only when bCopyData is true.
            m_Name = tubeInfo.Name;
            m_CytometerInfo = new CytometerInfo(tubeInfo.CytometerInfo);
            m_Parameters = tubeInfo.Parameters;
            m_Experiment = tubeInfo.Experiment;
            m_Project = tubeInfo.Project;
            m_Operator = tubeInfo.Operator;
            m_Institution = tubeInfo.Institution;
            m_DataFile = tubeInfo.DataFile;
            m_Cytometer = tubeInfo.Cytometer;
            m_SampleSource = tubeInfo.SampleSource;
            m_System = tubeInfo.System;
            m_Cells = tubeInfo.Cells;
            m_Trigger = tubeInfo.Trigger;
            m_Comment = tubeInfo.Comment;
            m_Gate = tubeInfo.Gate;   //门限值
            m_Gating = tubeInfo.Gating;
            m_Remarks = tubeInfo.Remarks;
            m_IsRecord = tubeInfo.IsRecord;
            m_tubeType = tubeInfo.TubeType;

            m_CompensationInfoHeight = new CompensationInfo(tubeInfo.m_CompensationInfoHeight);
            m_CompensationInfoArea = new CompensationInfo(tubeInfo.m_CompensationInfoArea);
            m_bUsingCompensation = tubeInfo.UseCompensation;
            m_bAHCompSync = tubeInfo.AHCompSync;

            RecordCriteriaEventCount = tubeInfo.RecordCriteriaEventCount;
            UseRecordCriteriaEventCount = tubeInfo.UseRecordCriteriaEventCount;
            CriteriaGateName = tubeInfo.CriteriaGateName;
            CriteriaGateNameUID = tubeInfo.CriteriaGateNameUID;

            RecordCriteriaTime_Second = tubeInfo.RecordCriteriaTime_Second;
            UseRecordCriteriaTime = tubeInfo.UseRecordCriteriaTime;

            m_ListSignal = new List<SignalInfo>(tubeInfo.ListSignal.Count);
            foreach (SignalInfo signalInfo in tubeInfo.ListSignal)
            {
                m_ListSignal.Add(new SignalInfo(signalInfo));
            }

            m_ListAppendHistory = new List<AppendInfo>();
            m_ListCustomSignal = new List<CustomSignalInfo>();
            foreach (CustomSignalInfo customSignalInfo in tubeInfo.ListCustomSignal)
            {
                m_ListCustomSignal.Add(new CustomSignalInfo(customSignalInfo));
            }
            
            //如果拷贝事件
            if (bCopyData)
            {
                m_ListEventSection = new VListEventSection();
                // Each section is cloned with the EventSection copy constructor; a clone whose
                // SignalCount differs from its source is skipped, so the copy can hold fewer
                // events than tubeInfo while Total, Lost and Abort are still copied unchanged.
                for (int i = 0; i < tubeInfo.m_ListEventSection.Count; ++i)
                {
                    EventSection section = tubeInfo.m_ListEventSection[i];
                    var newSection = new EventSection(section);
                    //尽可能去掉错误数据
                    if (newSection.SignalCount == section.SignalCount)
                    {
                        m_ListEventSection.Add(newSection);
                    }
                }

                m_Total = tubeInfo.Total;
                m_Lost = tubeInfo.Lost;
                m_Abort = tubeInfo.Abort;

                m_Volume = tubeInfo.Volume;
                m_Concentration = tubeInfo.Concentration;
                m_BeginTime = tubeInfo.m_BeginTime;
                m_EndTime = tubeInfo.m_EndTime;
                m_Date = tubeInfo.m_Date;

                m_DurationTimeS = tubeInfo.DurationTimeS;
                // Entries go into the fresh list created above, so the two tubes do not share the
                // list object itself.
                m_ListAppendHistory.AddRange(tubeInfo.ListAppendHistory);
            }
            else
            {
                //去除绑定真实数据
                m_ListEventSection = new VListEventSection();
                m_Volume = 0.0f;
                m_Concentration = 0.0f;
                m_Total = 0;
                m_Lost = 0;
                m_Abort = 0;

                m_DurationTimeS = 0.0f;
            }

            m_IsFollow = tubeInfo.IsFollow;
		    m_location = string.Empty;
            m_TimeStamp.Modify();
        }

        /// <summary>
        /// 得到密度
        /// </summary>
        public float Concentration
        {
            get { return m_Concentration; }
            set { m_Concentration = value; }
        }

        /// <summary>
        /// 得到采集用样体积
        /// </summary>
        public float Volume
        {
            get { return m_Volume; }
            set { m_Volume = value; }
        }

        #region CompensationInfo

        public Boolean UseCompensation
        {
            get { return m_bUsingCompensation; }
            set
            {
                m_bUsingCompensation = value;
                m_TimeStamp.Modify();
            }
        }

        public Boolean AHCompSync
        {
            get { return m_bAHCompSync; }
            set { m_bAHCompSync = value; m_TimeStamp.Modify(); }
        }
        
        /// <summary>
        /// 得到HEIGHT参数的补偿矩阵
        /// </summary>
        public CompensationInfo CompensationInfoHeight
        {
            get { return m_CompensationInfoHeight; }
            // The compensation setters store the given object itself, while the CytometerInfo
            // setter stores a copy.
            set { m_CompensationInfoHeight = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 得到AREA参数的补偿矩阵
        /// </summary>
        public CompensationInfo CompensationInfoArea
        {
            get { return m_CompensationInfoArea; }
            set { m_CompensationInfoArea = value; m_TimeStamp.Modify(); }
        }
        #endregion CompensationInfo

        #region 得到EventSection对象

        public VListEventSection ListEventSection
        {
            get { return m_ListEventSection; }
            // Stores the caller's list by reference, so the tube and the caller then share it.
            set { m_ListEventSection = value; m_TimeStamp.Modify(); }
        }
        #endregion

        #region 得到SignalInfo对象

        public List<SignalInfo> ListSignal
        {
            get { return m_ListSignal; }
            set
            {
                // Refills the existing list with copies and marks the timestamp, so references
                // taken earlier from the getter see the new contents. The entries are taken
                // before clearing, so setting back the getter's own list keeps them.
                List<SignalInfo> listSource = new List<SignalInfo>(value);
                m_ListSignal.Clear();
                foreach (SignalInfo info in listSource)
                {
                    m_ListSignal.Add(new SignalInfo(info));
                }
                m_TimeStamp.Modify();
            }
        }
        #endregion

        #region 得到总记录数

        /// <summary>
        /// 得到已经收集的事件个数
        /// </summary>
        public Int64 EventCount
        {
            // Sums Count over all sections on every read: sections of 1000 and 500 events give
            // 1500, and an empty list gives 0. Capacity below does the same with each section's
            // Capacity.
            get
            {

                Int64 nCounter = 0;
                for (int i = 0; i < m_ListEventSection.Count; i++)
                {
                    EventSection oEventSection = m_ListEventSection[i];
                    nCounter += oEventSection.Count;
                }
                return nCounter;
            }
        }

        /// <summary>
        /// 得到总容量
        /// </summary>
        public Int64 Capacity
        {
            get
            {

                Int64 nCounter = 0;
                for (int i = 0; i < m_ListEventSection.Count; i++)
                {
                    EventSection oEventSection = m_ListEventSection[i];
                    nCounter += oEventSection.Capacity;
                }
                return nCounter;
            }
        }
        #endregion

        #region 得到CytometerInfo对象，和其属性

        public CytometerInfo CytometerInfo
        {
            get { return m_CytometerInfo; }
            set
            {
                // Stores a copy, so later changes to the argument do not reach this tube's object.
                m_CytometerInfo = new CytometerInfo(value);
                m_TimeStamp.Modify();
            }
        }
        #endregion

        #region 得到试管类型，正常类型和文件导入类型

        public bool IsFCSImport
        {
            get
            {
                // True only for TubeType.FCS; setting false always writes Normal, whatever type
                // the tube held before.
                if (m_tubeType == TubeType.FCS)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    m_tubeType = TubeType.FCS;
                }
                else
                {
                    m_tubeType = TubeType.Normal;
                }
                m_TimeStamp.Modify();
            }
        }

        public TubeType TubeType
        {
            get { return m_tubeType; }
            // Unlike IsFCSImport, this setter does not mark the timestamp; Gating below behaves
            // the same way.
            set { m_tubeType = value; }
        }

        #endregion

        #region 得到总记录数
        public string Cells
        {
            get { return m_Cells; }
            set { m_Cells = value; m_TimeStamp.Modify(); }
        }

        public Int64 Total
        {
            get { return m_Total; }
            set { m_Total = value; m_TimeStamp.Modify(); }
        }

        public Int64 Lost
        {
            get { return m_Lost; }
            set { m_Lost = value; m_TimeStamp.Modify(); }
        }

        public Int64 Abort
        {
            get { return m_Abort; }
            set { m_Abort = value; m_TimeStamp.Modify(); }
        }
        public string Trigger
        {
            get { return m_Trigger; }
            set { m_Trigger = value; m_TimeStamp.Modify(); }
        }

        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; m_TimeStamp.Modify(); }
        }

        public int Gate
        {
            get { return m_Gate; }
            set { m_Gate = value; m_TimeStamp.Modify(); }
        }

        public string Gating
        {
            get { return m_Gating; }
            set { m_Gating = value; }
        }

        #endregion

        #region  基本信息

        public string UID
        {
            get { return m_UID; }
            set { m_UID = value; m_TimeStamp.Modify(); }
        }

        #region 试管名称
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 设置Tube名称，并不触发时间戳更新
        /// </summary>
        /// <param name="strName">Tube名称</param>
        public void SetName(string strName)
        {
            // Skips the timestamp, so a rename through this method is not seen as a modification;
            // SetDataFile and SetSampleNo follow the same rule.
            m_Name = strName;
        }
        #endregion

        #region 日期时间有关
        public DateTime BeginTime
        {
            get
            {
                // TryParse with the invariant culture reads the stored text; empty or unparsable
                // text returns DateTime.MinValue.
                DateTime time = DateTime.MinValue;
                DateTime.TryParse(m_BeginTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
                return time;
            }
            set
            {
                // MinValue is stored as an empty string, so it round-trips; other times are kept
                // to the second, so 14:05:09.750 reads back as 14:05:09.
                if (value != DateTime.MinValue)
                {
                    m_BeginTime = value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    m_BeginTime = string.Empty;
                }
                m_TimeStamp.Modify();
            }

        }

        public DateTime EndTime
        {
            get
            {
                DateTime time = DateTime.MinValue;
                DateTime.TryParse(m_EndTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
                return time;
            }
            set
            {
                if (value != DateTime.MinValue)
                {
                    m_EndTime = value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    m_EndTime = string.Empty;
                }
                m_TimeStamp.Modify();
            }
        }

        public DateTime Date
        {
            get
            {
                DateTime time = DateTime.MinValue;
                DateTime.TryParse(m_Date, CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
                return time;
            }
            set
            {
                if (value != DateTime.MinValue)
                {
                    // Only the day part is kept; the time of day is dropped on set and reads back
                    // as midnight.
                    m_Date = value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                else
                {
                    m_Date = string.Empty;
                }
                m_TimeStamp.Modify();
            }
        }
        #endregion

        /// <summary>
        /// 参数个数
        /// </summary>
        public int Parameters
        {
            get { return m_Parameters; }
            set { m_Parameters = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 实验编号
        /// </summary>
        public String Experiment
        {
            get { return m_Experiment; }
            set { m_Experiment = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 项目名称
        /// </summary>
        public String Project
        {
            get { return m_Project; }
            set { m_Project = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 操作员
        /// </summary>
        public String Operator
        {
            get { return m_Operator; }
            set { m_Operator = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 机构，公司
        /// </summary>
        public String Institution
        {
            get { return m_Institution; }
            set { m_Institution = value; m_TimeStamp.Modify(); }
        }

        #region 数据文件
        public String DataFile
        {
            get { return m_DataFile; }
            set { m_DataFile = value; m_TimeStamp.Modify(); }
        }
        
        /// <summary>
        /// 设置DataFile，但是内部并不修改时间戳。
        /// </summary>
        /// <param name="dataFile"></param>
        public void SetDataFile(String dataFile)
        {
            m_DataFile = dataFile;
        }
        #endregion

        /// <summary>
        /// 流式细胞计名称
        /// </summary>
        public String Cytometer
        {
            get { return m_Cytometer; }
            set { m_Cytometer = value; m_TimeStamp.Modify(); }
        }

        #region 样本编号
        /// <summary>
        /// 样本编号
        /// </summary>
        public String SampleNo
        {
            get { return m_SampleNo; }
            set { m_SampleNo = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 采用String类型的样本编号，内部不进行校验，可以设置任意的内容作为样本编号
        /// </summary>
        /// While Sampleno is set from technicians, do not check the value.
        /// <param name="sampleNo"></param>
        public void SetSampleNo(String sampleNo)
        {
            m_SampleNo = sampleNo;
        }
        #endregion

        /// <summary>
        /// 样本来源
        /// </summary>
        public String SampleSource
        {
            get { return m_SampleSource; }
            set { m_SampleSource = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 导出时保存的版本号
        /// </summary>
        public String System
        {
            get { return m_System; }
            set { m_System = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 标签说明
        /// </summary>
        public String Remarks
        {
            get { return m_Remarks; }
            set { m_Remarks = value; m_TimeStamp.Modify(); }
        }

        /// <summary>
        /// 是否录制过
        /// </summary>
        public Boolean IsRecord
        {
            get { return m_IsRecord; }
            set { m_IsRecord = value; m_TimeStamp.Modify(); }
        }
        #endregion

        /// <summary>
        /// 动态计算出样本浓度
        /// </summary>
        public void CalcConcentration()
        {
            // Divides the current EventCount by Volume: 50000 events in a volume of 25 give 2000,
            // and a zero volume yields 0 instead of dividing. The result is not serialized, so
            // call this again after loading or after the event sections change.
            if (m_Volume != 0)
            {
                this.m_Concentration = this.EventCount/m_Volume;
            }
            else
            {
                this.m_Concentration = 0;
            }
        }

        /// <summary>
        /// Tube 资源释放
        /// </summary>
        public void Release()
	    {
            // A temporary compute engine releases the tube's event sections and is disposed
            // straight after; the tube still refers to the same ListEventSection object
            // afterwards.
            ComputeEngineEventSection oc = new ComputeEngineEventSection();
	        oc.ReleaseListSection(this.ListEventSection);
	        oc.Dispose();
        }

	    /// <summary>
	    /// Plain flag with no timestamp update; Copy is the only copy path that transfers it.
	    /// </summary>
	    public bool IsFollow
	    {
	        get { return m_IsFollow; }
	        set { m_IsFollow = value; }
	    }
	}
}
