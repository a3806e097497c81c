/*
 * Stores a square spillover matrix for a set of fluorescence channels, together with each
 * channel's background, auto-fluorescence ratio and gain. Every array is indexed by the channel's
 * position in m_ArrayChannelName, so all of them must keep that length and order. Lookups go by
 * channel name, case-insensitively, and the Copy methods use them to realign another object's
 * values onto this object's own channels. CalcCompensationData picks the channels that take part
 * in any spillover, builds their background list and an inverted sub-matrix, and caches these in
 * non-serialized fields under m_SyncObj. AnalyzeCompensationInfo hands out that cache and computes
 * it only when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMN_Patterns.TimeStamp;
using Compute;
using System.Runtime.Serialization;

namespace VelbeFen
{
    /// <summary>补偿相关信息
    /// </summary>
    [Serializable]
    public class CompensationInfo : ITimeStamp
    {
        #region 成员变量

        string[] m_ArrayChannelName;
        /// <summary>
        /// Indexed [row, column] by channel position, with 1 on the diagonal after initialization;
        /// the example in Find shows which name is the row and which the column.
        /// </summary>
        float[,] m_CompensationMatrix;
        /// <summary>
        /// Not written to the stream; OnDeserialized creates a new one, and the Copy methods
        /// replace it to mark a change.
        /// </summary>
        [NonSerialized]
        private TimeStamp m_TimeStamp;
        float[] m_ArrayBackGroundValue;
        float[] m_ArrayAutoFluoRadio;
        /// <summary>
        /// Starts at 1 for new objects but at 800 for data read without a gain array;
        /// SetGainAndUpdateCompensation rescales the matrix when a gain changes.
        /// </summary>
        int[] m_ArrayGain; 
        #endregion

        #region 构造函数

        /// <summary>
        /// Channel names start as empty strings, so name lookups become meaningful only once
        /// ArrayChannelName is assigned.
        /// </summary>
        public CompensationInfo(int nChannelCount)
        {
            InitMatrix(nChannelCount);
            this.m_TimeStamp = new TimeStamp();
        }

        public CompensationInfo(List<string> listChannelName)
        {
            InitMatrix(listChannelName);
            this.m_TimeStamp = new TimeStamp();
        } 

        /// <summary>
        /// Copy sizes everything from the source's channel names, so the source must have them set;
        /// Copy also creates the timestamp.
        /// </summary>
        public CompensationInfo(CompensationInfo matrixInfo)
        {
            this.Copy(matrixInfo);
        }

        /// <summary>
        /// Builds an identity matrix in the list's order, with zero background and
        /// auto-fluorescence and gain 1. An empty list gives zero-length arrays. The timestamp and
        /// any cached calculation are left as they are.
        /// </summary>
        public void InitMatrix(List<string> listChannelName)
        {
            int nChannelCount = listChannelName.Count;
            this.m_ArrayChannelName = listChannelName.ToArray();

            //补偿矩阵
            this.m_CompensationMatrix = new float[nChannelCount, nChannelCount];
            for (int i = 0; i < nChannelCount; i++)
            {
                for (int j = 0; j < nChannelCount; j++)
                {
                    if (i == j)
                    {
                        this.m_CompensationMatrix[i, j] = 1.0f;
                    }
                    else
                    {
                        this.m_CompensationMatrix[i, j] = 0;
                    }
                }
            }

            //背景值
            this.m_ArrayBackGroundValue = new float[nChannelCount];

            //AutoFluo比例
            this.m_ArrayAutoFluoRadio = new float[nChannelCount];

            this.m_ArrayGain = new int[nChannelCount];
            for (int i = 0; i < nChannelCount; i++)
            {
                this.m_ArrayBackGroundValue[i] = 0.0f;
                this.m_ArrayAutoFluoRadio[i] = 0.0f;
                this.m_ArrayGain[i] = 1;
            }

        }

        /// <summary>
        /// Performs the same reset as the list overload, but with empty channel names.
        /// </summary>
        public void InitMatrix(int nChannelCount)
        {
            //通道名
            this.m_ArrayChannelName = new string[nChannelCount];
            for (int i = 0; i < this.m_ArrayChannelName.GetLength(0); i++ )
            {
                this.m_ArrayChannelName[i] = string.Empty;
            }

            //补偿矩阵
            this.m_CompensationMatrix = new float[nChannelCount, nChannelCount];
            for (int i = 0; i < nChannelCount; i++)
            {
                for (int j = 0; j < nChannelCount; j++)
                {
                    if (i == j)
                    {
                        this.m_CompensationMatrix[i, j] = 1.0f;
                    }
                    else
                    {
                        this.m_CompensationMatrix[i, j] = 0;
                    }
                }
            }

            //背景值
            this.m_ArrayBackGroundValue = new float[nChannelCount];

            //AutoFluo比例
            this.m_ArrayAutoFluoRadio = new float[nChannelCount];

            this.m_ArrayGain = new int[nChannelCount];
            for (int i = 0; i < nChannelCount; i++)
            {
                this.m_ArrayBackGroundValue[i] = 0.0f;
                this.m_ArrayAutoFluoRadio[i] = 0.0f;
                this.m_ArrayGain[i] = 1;
            }
        }


        #endregion

        public TimeStamp TimeStamp
        {
            get { return m_TimeStamp; }
        }

        /// <summary>
        /// NonSerialized fields are not restored from the stream, so the lock object and timestamp
        /// are created again here. Arrays absent from older data are rebuilt at the channel count,
        /// which needs m_ArrayChannelName to be present. Missing background and auto-fluorescence
        /// become 0 and missing gain becomes 800, unlike the 1 used by InitMatrix.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized (StreamingContext context)
        {
            m_SyncObj = new Object();
            m_TimeStamp = new TimeStamp();

            #region 老程序兼容！
            if (null == m_ArrayAutoFluoRadio)
            {
                int nChannelCount = m_ArrayChannelName.GetLength(0);
                this.m_ArrayAutoFluoRadio = new float[nChannelCount];
                for (int i = 0; i < nChannelCount; i++)
                {
                    this.m_ArrayAutoFluoRadio[i] = 0.0f;
                }
            }

            if (null == m_ArrayBackGroundValue)
            { 
                int nChannelCount = m_ArrayChannelName.GetLength(0); 
                this.m_ArrayBackGroundValue = new float[nChannelCount];
                for (int i = 0; i < nChannelCount; i++)
                {
                    this.m_ArrayBackGroundValue[i] = 0.0f;
                }
            }

            if (null == m_ArrayGain)
            {
                int nChannelCount = m_ArrayChannelName.GetLength(0);
                this.m_ArrayGain = new int[nChannelCount];
                for (int i = 0; i < nChannelCount; i++)
                {
                    this.m_ArrayGain[i] = 800; 
                }
            }

            #endregion
        }
 
        #region 属性
        public string[] ArrayChannelName
        {
            get { return m_ArrayChannelName; }
            // Replacing the names does not resize the matrix or the per-channel arrays, which
            // still index by position, so callers must keep the lengths in step; the same holds
            // for the other array setters.
            set { m_ArrayChannelName = value; }
        }

        public float[,] CompensationMatrix
        {
            get { return m_CompensationMatrix; }
            set { m_CompensationMatrix = value; }
        }
        public float[] ArrayAutoFluoRadio
        {
            get { return m_ArrayAutoFluoRadio; }
            set { m_ArrayAutoFluoRadio = value; }
        }
        #endregion 

        /// <summary>根据通道名得到对应补偿系数。</summary>
        /// <param name="channelNameRow">指示被查找补偿系数的行。-- “搜出列，看行”</param>
        /// <param name="channelNameCol">指示被查找补偿系数的列。-- “搜出列，看行”</param>
        /// <returns>中间产生的数据会使用decimal的表现类型来表达，返回默认通道矩阵，如果两个通道名参数未能找到。就返回0。</returns>
        public double Find(string channelNameRow, string channelNameCol)
        {
            //以四通道为例(FITC-A,PE-A,ECD-A,PC5.5-A)!        FITC-A PE-A    ECD-A  PC5.5-A
            //                                                    1  .2333   0.253  0.23   
            //                                                   .4    1     0.253  0.23  
            //                                                   .4  .3123      1  0.23  
            //                                                  .43  .313321    .3      1  
            // EX：Find(“FITC-A”,”PE-A”) -> 0.2333;           Find(“PC5.5-A”,”FITC-A”) -> 0.43;
            int nChannelRow = FindChannelIdx(channelNameRow);
            int nChannelCol = FindChannelIdx(channelNameCol); 
            if( nChannelRow != -1 && nChannelCol != -1)
            {
                // Converting float to decimal keeps at most 7 significant digits, so a stored
                // 0.2333f comes back as exactly 0.2333 instead of the float's longer double
                // expansion. A NaN or infinite entry makes this conversion throw
                // OverflowException.
                decimal value = (decimal)m_CompensationMatrix[nChannelRow, nChannelCol];
                return (double)value;
            }
            // An unknown name gives 0, even for a diagonal pair.
            return 0.0;
        }

        /// <summary>
        /// Raw float lookup without the decimal rounding; the Copy methods use it so copied
        /// coefficients are not altered.
        /// </summary>
        private float Find_Real(string channelNameRow, string channelNameCol)
        {
            int nChannelRow = FindChannelIdx(channelNameRow);
            int nChannelCol = FindChannelIdx(channelNameCol);
            if (nChannelRow != -1 && nChannelCol != -1)
            {
                return m_CompensationMatrix[nChannelRow, nChannelCol];
            }
            return 0.0f;
        }

        public float FindBackground(string channelName)
        {
            int situIdx = FindChannelIdx(channelName);
            if (situIdx != -1)
            {
                return m_ArrayBackGroundValue[situIdx];
            }
            return 0.0f;
        }

        public float FindAutoFluoRadio(string channelName)
        {
            int situIdx = FindChannelIdx(channelName);
            if (situIdx != -1)
            {
                return m_ArrayAutoFluoRadio[situIdx];
            }
            return 0.0f;
        }

        public int FindGain(string channelName)
        {
            int situIdx = FindChannelIdx(channelName);
            if (situIdx != -1)
            {
                return m_ArrayGain[situIdx];
            }
            // A result of 0 marks a missing channel; InitMatrix and OnDeserialized never store a
            // gain of 0.
            return 0;
        }

        /// <summary>给定一个通道名称，寻找在模板中对应顺序，未找到返回-1。</summary>
        public int FindChannelIdx(string channelName)
        {
            if (this.m_ArrayChannelName != null)
            {
                for (int i = 0; i < this.m_ArrayChannelName.GetLength(0); i++)
                {
                    // Ordinal, case-insensitive match. With duplicate names the first position
                    // wins, and a null name array yields -1.
                    if (string.Equals(this.m_ArrayChannelName[i], channelName, StringComparison.OrdinalIgnoreCase ))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>比较两个矩阵是否相同</summary>
        public bool IsEqual(CompensationInfo compensationInfo)
        {
            // Names, auto-fluorescence and gain are compared only when both name arrays exist, and
            // the matrices only when both exist; a part missing on either side counts as equal.
            // Background values are not compared. Auto-fluorescence is compared to 2 decimals and
            // gain exactly, and the per-channel arrays are indexed by the name count, so they must
            // be at least that long.
            if (null != this.m_ArrayChannelName && null != compensationInfo.m_ArrayChannelName)
            {
                int nChannelCountCur = this.m_ArrayChannelName.GetLength(0);
                int nChannelCountComp = compensationInfo.m_ArrayChannelName.GetLength(0);

                if (nChannelCountCur != nChannelCountComp)
                {
                    return false;
                }

                for (int i = 0; i < nChannelCountCur; i++)
                {
                    if (false == string.Equals(this.m_ArrayChannelName[i], compensationInfo.m_ArrayChannelName[i], StringComparison.OrdinalIgnoreCase) ||
                        (Math.Round(this.m_ArrayAutoFluoRadio[i], 2) != Math.Round(compensationInfo.m_ArrayAutoFluoRadio[i], 2)) ||
                        this.m_ArrayGain[i] != compensationInfo.m_ArrayGain[i])
                    {
                        return false;
                    }
                }
            }

            if (null != this.m_CompensationMatrix && null != compensationInfo.m_CompensationMatrix)
            {
                int nRowCountCur = this.m_CompensationMatrix.GetLength(0);
                int nColCountCur = this.m_CompensationMatrix.GetLength(1);
                int nRowCountComp = compensationInfo.m_CompensationMatrix.GetLength(0);
                int nColCountComp = compensationInfo.m_CompensationMatrix.GetLength(1);

                if (nRowCountCur != nRowCountComp || nColCountCur != nColCountComp)
                {
                    return false;
                }

                for (int i = 0; i < nRowCountCur; i++)
                {
                    for (int j = 0; j < nColCountCur; j++)
                    {
                        //采用着4位小数点来检查
                        if (Math.Round(this.m_CompensationMatrix[i, j], 4) != Math.Round(compensationInfo.m_CompensationMatrix[i, j], 4))
                        {
                            return false;
                        }
                    }
                }

            }
            
            return true;
        }

        /// <summary>矩阵之间的复制</summary>
        public void Copy(CompensationInfo matrixInfo)
        {
            // The source's name count sets the size, so its matrix and per-channel arrays must be
            // at least that large. InitMatrix gives this object fresh arrays, so nothing is shared
            // with the source afterwards.
            int nChannelCount = matrixInfo.m_ArrayChannelName.GetLength(0);
            this.InitMatrix(nChannelCount);

            //通道名
            matrixInfo.m_ArrayChannelName.CopyTo(this.m_ArrayChannelName, 0);

            //矩阵参数
            for (int i = 0; i < nChannelCount; i++)
            {
                for (int j = 0; j < nChannelCount; j++)
                {
                    this.m_CompensationMatrix[i, j] = matrixInfo.m_CompensationMatrix[i, j];
                }
            }

            //背景值
            for (int i = 0; i < nChannelCount; i++)
            {
                this.m_ArrayBackGroundValue[i] = matrixInfo.m_ArrayBackGroundValue[i];
                this.m_ArrayAutoFluoRadio[i] = matrixInfo.m_ArrayAutoFluoRadio[i];
                this.m_ArrayGain[i] = matrixInfo.m_ArrayGain[i];
            }

            //重新生成时间戳
            this.m_TimeStamp = new TimeStamp();
        }

        /// <summary>
        /// Keeps this object's channel list and fills every off-diagonal cell by looking up the
        /// same pair of names in compInfo, forcing 1 on the diagonal; pairs missing from compInfo
        /// become 0. Background and auto-fluorescence follow by name where compInfo has the channel
        /// and stay otherwise, and gain is never taken. Example: with this holding FITC, PE, APC
        /// and compInfo holding PE, FITC, cell [FITC, PE] takes compInfo's [FITC, PE], and APC's
        /// row and column become 0 apart from the diagonal.
        /// </summary>
        public void CopyMatrix_Exist(CompensationInfo compInfo)
        {
            int nChannelCount = this.m_ArrayChannelName.GetLength(0);
            string curChannelName = string.Empty;
            string compChannelName = string.Empty;
            for (int i = 0; i < nChannelCount; i++)
            {
                curChannelName = m_ArrayChannelName[i];
                for (int j = 0; j < nChannelCount; j++)
                {
                    compChannelName = m_ArrayChannelName[j];
                    float value = 0.0f;
                    if ( j == i ) {
                        value = 1.0f; 
                    }
                    else{
                        value = compInfo.Find_Real(curChannelName, compChannelName);
                    }
                    m_CompensationMatrix[i, j] = value;
                }

                //重新对其 对应通道的背景值跟比例
                int idx = compInfo.FindChannelIdx(curChannelName);
                if (idx != -1)
                {
                    this.m_ArrayBackGroundValue[i] = compInfo.m_ArrayBackGroundValue[idx];
                    this.m_ArrayAutoFluoRadio[i] = compInfo.m_ArrayAutoFluoRadio[idx];
                }
            }

            //重新生成时间戳
            this.m_TimeStamp = new TimeStamp();
        }

        /// <summary>
        /// Only rows whose channel exists in compInfo are realigned. Within such a row, a column
        /// whose channel is absent from compInfo keeps its current value when resetNoExist is false
        /// and becomes 0 when it is true. Rows absent from compInfo are left alone, or reset to an
        /// identity row with zero background and auto-fluorescence when resetNoExist is true. Gain
        /// is not copied.
        /// </summary>
        public void CopyMatrix_Exist(CompensationInfo compInfo, bool resetNoExist)
        {
            int nChannelCount = this.m_ArrayChannelName.GetLength(0);
            string curChannelName = string.Empty;
            string compChannelName = string.Empty;
            for (int i = 0; i < nChannelCount; i++)
            {
                curChannelName = m_ArrayChannelName[i];
                int idx = compInfo.FindChannelIdx(curChannelName);
                if (idx != -1) 
                {
                    for (int j = 0; j < nChannelCount; j++)
                    {
                        compChannelName = m_ArrayChannelName[j];
                        float value = 0.0f;
                        if (j == i )
                        {
                            value = 1.0f;
                        }
                        else
                        {
                            int colIdx = compInfo.FindChannelIdx(compChannelName);
                            if (colIdx == -1 && !resetNoExist)
                            { 
                                continue;
                            }

                            value = compInfo.Find_Real(curChannelName, compChannelName);
                        }
                        m_CompensationMatrix[i, j] = value;
                    }

                    //重新对其 对应通道的背景值跟比例
                    this.m_ArrayBackGroundValue[i] = compInfo.m_ArrayBackGroundValue[idx];
                    this.m_ArrayAutoFluoRadio[i] = compInfo.m_ArrayAutoFluoRadio[idx];    
                }
                else if (resetNoExist)
                {
                    //重置这一行
                    for (int j = 0; j < nChannelCount; j++)
                    {
                        compChannelName = m_ArrayChannelName[j];
                        float value = 0.0f;
                        if (j == i)
                        {
                            value = 1.0f;
                        }
                        m_CompensationMatrix[i, j] = value;
                    }

                    //重置对应通道的背景值跟比例
                    this.m_ArrayBackGroundValue[i] = 0.0f;
                    this.m_ArrayAutoFluoRadio[i] = 0.0f;    
                }
            }

            //重新生成时间戳
            this.m_TimeStamp = new TimeStamp();
        }

        /// <summary>矩阵之间的复制</summary>
        public void Copy_Exist(CompensationInfo compInfo)
        {
            // Does the same realignment as the one-argument CopyMatrix_Exist, but also takes gain
            // from compInfo for every channel compInfo contains.
            int nChannelCount = this.m_ArrayChannelName.GetLength(0);
            string curChannelName = string.Empty;
            string compChannelName = string.Empty;
            for (int i = 0; i < nChannelCount; i++)
            {
                curChannelName = m_ArrayChannelName[i];
                for (int j = 0; j < nChannelCount; j++)
                {
                    compChannelName = m_ArrayChannelName[j];
                    float value = 0.0f;
                    if (j == i)
                    {
                        value = 1.0f;
                    }
                    else
                    { 
                        value = compInfo.Find_Real(curChannelName, compChannelName);
                    }
                    m_CompensationMatrix[i, j] = value;
                }
                
                //重新对其 对应通道的背景值跟比例
                int idx = compInfo.FindChannelIdx(curChannelName);
                if (idx != -1)
                {
                    this.m_ArrayBackGroundValue[i] = compInfo.m_ArrayBackGroundValue[idx];
                    this.m_ArrayAutoFluoRadio[i] = compInfo.m_ArrayAutoFluoRadio[idx];
                    this.m_ArrayGain[i] = compInfo.m_ArrayGain[idx];
                }
            }

            //重新生成时间戳
            this.m_TimeStamp = new TimeStamp();

        }

        /// <summary>矩阵之间的复制</summary>
        public void Copy_Exist(CompensationInfo compInfo, bool resetNoExist)
        {
            // Behaves like the two-argument CopyMatrix_Exist, plus gain for matched channels. In
            // the reset branch, Find_Real looks up a row channel that compInfo lacks, so it
            // returns 0 and the row becomes identity; that row's gain is kept.
            int nChannelCount = this.m_ArrayChannelName.GetLength(0);
            string curChannelName = string.Empty;
            string compChannelName = string.Empty;
            for (int i = 0; i < nChannelCount; i++)
            {
                curChannelName = m_ArrayChannelName[i];
                int idx = compInfo.FindChannelIdx(curChannelName);
                if (idx != -1)
                {
                    for (int j = 0; j < nChannelCount; j++)
                    {
                        compChannelName = m_ArrayChannelName[j];
                        float value = 0.0f;
                        if (j == i)
                        {
                            value = 1.0f;
                        }
                        else
                        {
                            int colIdx = compInfo.FindChannelIdx(compChannelName);
                            if (colIdx == -1 && !resetNoExist)
                            {
                                continue;
                            }

                            value = compInfo.Find_Real(curChannelName, compChannelName);
                        }
                        m_CompensationMatrix[i, j] = value;
                    }

                    this.m_ArrayBackGroundValue[i] = compInfo.m_ArrayBackGroundValue[idx];
                    this.m_ArrayAutoFluoRadio[i] = compInfo.m_ArrayAutoFluoRadio[idx];
                    this.m_ArrayGain[i] = compInfo.m_ArrayGain[idx];
                }
                else if (resetNoExist)
                {
                    for (int j = 0; j < nChannelCount; j++)
                    {
                        compChannelName = m_ArrayChannelName[j];
                        float value = 0.0f;
                        if (j == i)
                        {
                            value = 1.0f;
                        } 
                        else
                        {
                            value = compInfo.Find_Real(curChannelName, compChannelName);
                        }
                        m_CompensationMatrix[i, j] = value;
                    }

                    this.m_ArrayBackGroundValue[i] = 0.0f;
                    this.m_ArrayAutoFluoRadio[i] = 0.0f;
                }
            }

            //重新生成时间戳
            this.m_TimeStamp = new TimeStamp();

        }

        /// <summary>检查矩阵是否有效.</summary>
        /// <remarks>例如在电子补偿计算时，已有的矩阵可能已经不再满足条件了。</remarks>
        public bool CheckMatrix(List<String> listChannelName)
        {
            // Order matters as well as names: FITC, PE checked against PE, FITC returns false.
            // Names match case-insensitively.
            int count = listChannelName.Count;
            if (count == this.m_ArrayChannelName.GetLength(0))
            {
                for (int i = 0; i < count; i++)
                {
                    if (!String.Equals(listChannelName[i], this.m_ArrayChannelName[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        #region 属性

        //背景
        public float[] ArrayBackGroundValue
        {
            get { return m_ArrayBackGroundValue; }
            set { m_ArrayBackGroundValue = value; }
        }

        //增益
        public int[] ArrayGain
        {
            get { return m_ArrayGain; }
            set { m_ArrayGain = value; }
        }

        #endregion

        #region 计算 获取局部补偿矩阵及背景值等

        /// <summary>
        /// Holds the cache built by CalcCompensationData; it is not serialized and is rebuilt on
        /// demand.
        /// </summary>
        [NonSerialized]
        private List<string> m_ListChannelName;
        [NonSerialized]
        private VListFloat m_ListBackGround;
        [NonSerialized]
        private Matrix m_Matrix;
        /// <summary>
        /// This initializer does not run on deserialization, which is why OnDeserialized recreates
        /// the object.
        /// </summary>
        [NonSerialized]
        private Object m_SyncObj = new Object();

        /// <summary>
        /// The ref arguments receive the cached objects themselves, not copies. InitCalcData clears
        /// and refills the same channel and background list objects, so lists handed out earlier
        /// change on the next CalcCompensationData, while the matrix is a new object each time.
        /// Once the cache exists it is returned as is, so after changing the matrix, call
        /// CalcCompensationData to refresh it.
        /// </summary>
        public void AnalyzeCompensationInfo(ref List<string> listChannelName, ref Matrix matrix, ref VListFloat listBackGround)
        {
            if ( !IsValidData() )
            {
                CalcCompensationData();
            }

            lock (m_SyncObj)
            {
                listChannelName = this.m_ListChannelName;
                listBackGround = this.m_ListBackGround;
                matrix = this.m_Matrix;
            }
        }
        
        public void SetGainAndUpdateCompensation(string channelName, int nGain)
        {
            int index = this.FindChannelIdx(channelName);
            if (index != -1)
            {
                //这里要更新补偿矩阵系数
                int nOldGain = m_ArrayGain[index];
                // Clamping to 1 keeps the ratio finite.
                if (nGain < 1)
                {
                    nGain = 1;
                }
                // The ratio is old over new gain: entries in this channel's column are multiplied
                // by it and entries in its row divided, and the diagonal is left alone. Example:
                // changing gain from 800 to 400 gives ratio 2, so [i, index] 0.1 becomes 0.2 and
                // [index, i] 0.3 becomes 0.15. Neither the timestamp nor the cached calculation is
                // refreshed, and an unknown channel changes nothing.
                float fRatio = (float)nOldGain / nGain;
                for (int i = 0; i < m_ArrayChannelName.GetLength(0); i++)
                {
                    if (i != index)
                    {
                        m_CompensationMatrix[i, index] = m_CompensationMatrix[i, index] * fRatio;
                        m_CompensationMatrix[index, i] = m_CompensationMatrix[index, i] / fRatio;
                    }
                }
                m_ArrayGain[index] = nGain;
            }
        }

        /// <summary>判断矩阵中是否包含给定的通道名称。</summary>
        public bool IsMatrixContainChannelName(string channelName)
        {
            int index = this.FindChannelIdx(channelName);
            if (index >= 0)
            {
                return true;
            }
            return false;
        }

        public void CalcCompensationData()
        {
            lock (m_SyncObj)
            {
                // The order is required: InitCalcData empties the lists, AnalyzeNeedChannel fills
                // the channel list, and the background and matrix steps read that list.
                InitCalcData();

                AnalyzeNeedChannel(this.m_ListChannelName);
                CalcBackground(this.m_ListChannelName, this.m_ListBackGround);
                CalcMatrix(this.m_ListChannelName, out this.m_Matrix);
            }
        }

        /// <summary>
        /// Returns true only when all three cached parts exist; after one CalcCompensationData they
        /// always do, since CalcMatrix assigns a matrix even for an empty list.
        /// </summary>
        private bool IsValidData()
        {
            lock (m_SyncObj)
            {
                if (null == m_ListChannelName)
                {
                    return false;
                }

                if (null == m_Matrix)
                {
                    return false;
                }

                if (null == m_ListBackGround)
                {
                    return false;
                }
            }
                

            return true;
        }

        private void InitCalcData()
        {
            if (null == m_ListChannelName)
            {
                m_ListChannelName = new List<string>();
            }
            // Existing list objects are cleared rather than replaced, so references already handed
            // out by AnalyzeCompensationInfo see the new contents.
            m_ListChannelName.Clear();

            if (null == m_ListBackGround)
            {
                m_ListBackGround = new VListFloat();
            }
            m_ListBackGround.Clear();
        }

        private void CalcBackground(List<string> listChannelName, VListFloat listBackGround)
        {
            for(int i=0; i<listChannelName.Count; i++)
            {
                int selectedIndex = FindChannelIdx(listChannelName[i]);
                if (selectedIndex != -1)
                {
                    float fBG = m_ArrayBackGroundValue[selectedIndex];
                    int nGain = m_ArrayGain[selectedIndex];
                    float fAF = m_ArrayAutoFluoRadio[selectedIndex];
                    // The result is the auto-fluorescence ratio times the gain, e.g. 0.5 × 800 =
                    // 400. There is one entry per listed channel, in list order, so it lines up
                    // with the matrix rows.
                    float fResultBG = fAF * nGain;

                    listBackGround.Add(fResultBG); 
                }
                else
                {
                    // Keeps the background list aligned with the channel list when a name is not
                    // found.
                    listBackGround.Add(0); 
                }  
            } 
        }

        private void CalcMatrix(List<string> listChannelName, out Matrix matrix)
        {
            int count = listChannelName.Count;

            if (count > 0)
            {
                Matrix matrixTmp = new Matrix(count, count);

                int i, j;
                double value;
               
                //筛选出的列的系数，因为这矩阵式列优矩阵
                for (i = 0; i < count; i++)
                {
                    for (j = 0; j < count; j++)
                    {
                        // Reads through Find, so coefficients carry its 7-digit rounding, and cell
                        // [i, j] keeps the stored row and column layout.
                        value = this.Find(listChannelName[i], listChannelName[j]);
                        matrixTmp.SetValue(i, j, value);
                    }
                } 

                //求所选通道的矩阵的行列式。
                if ( matrixTmp.Determinant() == 0 ) //无法进行求逆矩阵的操作。
                {
                    //行列式为0不能矩阵求逆，直接使用原矩阵数据
                    matrix = new Matrix(count, count);
                    // Only an exact zero determinant takes this path; the selected sub-matrix is
                    // then copied unchanged, with no inversion or sign change.
                    for (i = 0; i < listChannelName.Count; i++)
                    {
                        for (j = 0; j < listChannelName.Count; j++)
                        {
                            if (i != j) {
                                matrix[i, j] = matrixTmp[i, j];  
                            }
                            else
                            {
                                matrix[i, j] = matrixTmp[i, j];
                            }
                        }
                    }


                    return;
                }

                matrix = new Matrix(count, count);
                // The inverse has its off-diagonal entries negated. Example for two channels with
                // a = 0.2 at [0,1] and b = 0.1 at [1,0]: the inverse is [[1, -a], [-b, 1]] / (1 -
                // ab) = / 0.98, so the result is about 1.0204 on the diagonal, 0.2041 at [0,1] and
                // 0.1020 at [1,0].
                Matrix matrixTmpInvert = matrixTmp.Invert();
                for (i = 0; i < listChannelName.Count; i++)
                {
                    for (j = 0; j < listChannelName.Count; j++)
                    {
                        if (i != j)
                        { 
                            matrix[i, j] = -matrixTmpInvert[i, j];  
                        }
                        else
                        { 
                            matrix[i, j] = matrixTmpInvert[i, j]; 
                        }
                    }
                } 
            }
            else
            {
                // No channel takes part in spillover, e.g. with an identity matrix; a 1×1 matrix
                // is still assigned so the cache counts as valid.
                matrix = new Matrix(1, 1);
            }
        }

        private void AnalyzeNeedChannel(List<string> listChannelName)
        {
            // A channel is selected when any off-diagonal entry in its row or column, rounded to 4
            // decimals, has a magnitude of at least 0.0001. Example: if only [0, 2] is 0.05,
            // channels 0 and 2 are selected and channel 1 is dropped; an entry of 0.00004 rounds
            // to 0 and selects nothing. Selected names keep the matrix order.
            float epsilon = 0.000100f;//精度

            int channelCount = m_ArrayChannelName.GetLength(0);
            int compMatrixDim = channelCount;
            List<bool> listUseRow = new List<bool>(channelCount);   //从现有的矩阵（毛坯矩阵）选择的可用通道矩阵的每行标识。
            for (int i = 0; i < channelCount; i++)
            {
                listUseRow.Add(false);
            }
            for (int i = 0; i < channelCount; i++)  //从毛坯矩阵中选取可用的行。
            {
                for (int j = 0; j < compMatrixDim; j++)
                {
                    float value = this.CompensationMatrix[i, j];

                    //对角线以外的系数四舍五入到4位小数后，绝对值不小于精度的，其所在行和列对应的通道都被选出

                    value =(float)Math.Round(value, 4);

                    float absValue = Math.Abs(value);
                    if (i!=j && absValue >= epsilon)
                    {
                        listUseRow[i] = true;
                        listUseRow[j] = true;
                    }
                }
            }

            for (int i = 0; i < channelCount; i++)//把标记的行加到列表中，以备后面的使用
            {
                if (listUseRow[i])
                {
                    listChannelName.Add(this.m_ArrayChannelName[i]);
                }
            }
        }
        #endregion


        /// <summary>
        /// Resets only the matrix to identity, over the smaller of its two dimensions; background,
        /// auto-fluorescence, gain, timestamp and cached calculation are untouched.
        /// </summary>
        public void SetToUnitMatrix()
        {
            if (null == m_CompensationMatrix) { return; }

            int len = Math.Min(m_CompensationMatrix.GetLength(0), m_CompensationMatrix.GetLength(1));
            
            for (int i = 0; i < len; i++)
            {
                for (int j = 0; j < len; j++)
                {
                    if (i == j)
                    {
                        this.m_CompensationMatrix[i, j] = 1.0f;
                    }
                    else
                    {
                        this.m_CompensationMatrix[i, j] = 0;
                    }
                }
            } 
        }

        /// <summary>
        /// Returns the matrix transposed: cell [j, i] holds Find(name i, name j) rounded to 4
        /// decimals, and the diagonal is always 1 whatever is stored. Example: a stored [FITC, PE]
        /// of 0.23334 lands at [PE, FITC] as 0.2333. With duplicate names, Find resolves both to
        /// the first position. An empty channel list returns null, and a null one throws in the
        /// List constructor.
        /// </summary>
        public Matrix GetCompensationMatrix()
        {
            //读取数据
            List<string> listChannelName = new List<string>(this.ArrayChannelName);

            //保存数据
            if (listChannelName.Count > 0)
            {
                Matrix m = new Matrix(listChannelName.Count, listChannelName.Count);
                for (int i = 0; i < listChannelName.Count; i++)
                {
                    for (int j = 0; j < listChannelName.Count; j++)
                    {
                        if (j != i)
                        {
                            double value = this.Find(listChannelName[i], listChannelName[j]);
                            m.SetValue(j, i, Math.Round(value, 4));
                        }
                        else
                        {
                            m.SetValue(j, i, 1);
                        }
                    }
                }

                return m;
            }

            return null;
        }

        /// <summary>更新标准矩阵</summary>
        public void UpdateCompensationMatrix(int digits)
        {
            // Rounds every entry in place, the diagonal included. Math.Round accepts digits from 0
            // to 15 and throws ArgumentOutOfRangeException otherwise. The cached calculation is
            // not refreshed.
            List<string> listChannelName = new List<string>(this.ArrayChannelName);

            if (listChannelName.Count > 0)
            {
                for (int i = 0; i < listChannelName.Count; i++)
                {
                    for (int j = 0; j < listChannelName.Count; j++)
                    {
                        float value = this.CompensationMatrix[i, j];
                        this.CompensationMatrix[i, j] = (float)Math.Round(value, digits);
                    }
                }
            }
        }

    }

}
