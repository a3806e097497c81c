/*
 * Holds who acquired, analysed and reviewed a tube, and when. A time of DateTime.MinValue means
 * the step has not happened, and this drives IsAnalysised, IsReviewed and the formatted time
 * strings. The serialization callbacks switch set times to UTC while the object is written, then
 * back to local time afterwards and after reading, so the stream holds UTC while the live object
 * stays local. The analyser and review fields change only through the Set, Clear and Copy methods.
 */
using System; 
using System.Runtime.Serialization; 

namespace VelbeFen
{
    [Serializable]
    public class AuditInfo
    {
        public AuditInfo()
        {
            this.Acquirer = String.Empty;
            this.Analyser = String.Empty;
            this.Reviewer = String.Empty;
            this.ReviewComment = String.Empty;
        }

        #region 存BD库要UTC时间 用的，可是实际的Model中是局部listItem时间

        /// <summary>
        /// Runs before writing and must stay paired with OnSerialized, which undoes the change on
        /// the live object. MinValue and MaxValue are skipped so a round trip cannot move the
        /// not-set sentinel: in a zone ahead of UTC, converting MinValue to local time would shift
        /// it off MinValue and make IsAnalysised or IsReviewed report true.
        /// </summary>
        [OnSerializing]
        public void OnSerializing(StreamingContext context)
        {
            if (this.m_acquireTime != DateTime.MaxValue && this.m_acquireTime != DateTime.MinValue)
            {
                this.m_acquireTime = this.m_acquireTime.ToUniversalTime();
            }

            if (this.m_analysisTime != DateTime.MaxValue && this.m_analysisTime != DateTime.MinValue)
            {
                this.m_analysisTime = this.m_analysisTime.ToUniversalTime();
            }

            if (this.m_reviewTime != DateTime.MaxValue && this.m_reviewTime != DateTime.MinValue)
            {
                this.m_reviewTime = this.m_reviewTime.ToUniversalTime();
            }
        }

        /// <summary>
        /// Restores local time on the object just written, so callers never see the UTC values used
        /// for the stream.
        /// </summary>
        [OnSerialized]
        public void OnSerialized(StreamingContext context)
        {
            if (this.m_acquireTime != DateTime.MaxValue && this.m_acquireTime != DateTime.MinValue)
            {
                this.m_acquireTime = this.m_acquireTime.ToLocalTime();
            }

            if (this.m_analysisTime != DateTime.MaxValue && this.m_analysisTime != DateTime.MinValue)
            {
                this.m_analysisTime = this.m_analysisTime.ToLocalTime();
            }

            if (this.m_reviewTime != DateTime.MaxValue && this.m_reviewTime != DateTime.MinValue)
            {
                this.m_reviewTime = this.m_reviewTime.ToLocalTime();
            }
        }

        /// <summary>
        /// Values read from a stream were written in UTC by OnSerializing, so they are brought back
        /// to local time here.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            if (this.m_acquireTime != DateTime.MaxValue && this.m_acquireTime != DateTime.MinValue)
            {
                this.m_acquireTime = this.m_acquireTime.ToLocalTime();
            }

            if (this.m_analysisTime != DateTime.MaxValue && this.m_analysisTime != DateTime.MinValue)
            {
                this.m_analysisTime = this.m_analysisTime.ToLocalTime();
            }

            if (this.m_reviewTime != DateTime.MaxValue && this.m_reviewTime != DateTime.MinValue)
            {
                this.m_reviewTime = this.m_reviewTime.ToLocalTime();
            }
        }

        #endregion 

        public String Acquirer { get; set; }
        /// <summary>
        /// Always returns an empty string, whatever m_acquireTime holds; that value is only carried
        /// by Copy and the serialization callbacks.
        /// </summary>
        public String AcquireTime
        {
            get { return String.Empty; } 
        }

        public String Analyser { get; private set; }
        public String AnalysisTime
        {
            get
            {
                if (this.IsAnalysised)
                {
                    return m_analysisTime.ToString("yyyy-MM-dd HH:mm:ss");
                }

                return String.Empty;
            }
        }

        public String Reviewer { get; private set; }
        public String ReviewTime
        {
            get
            {
                if (this.IsReviewed)
                {
                    return m_reviewTime.ToString("yyyy-MM-dd HH:mm:ss");
                }

                return String.Empty;
            }
        }
        public String ReviewComment { get; private set; }

        /// <summary>当该对象表示的TubeListItem是否是审核的。</summary>
        public Boolean IsReviewed
        {
            get { return this.m_reviewTime != DateTime.MinValue; }
        }

        /// <summary>当该对象表示的TubeListItem是否是经过分析的。</summary>
        public Boolean IsAnalysised
        {
            get { return this.m_analysisTime != DateTime.MinValue; }
        }

        /// <summary>
        /// DateTime.MinValue is the not-set sentinel for all three times, and ClearAnalysisInfo and
        /// ClearReviewInfo restore it.
        /// </summary>
        private DateTime m_acquireTime = DateTime.MinValue;
        private DateTime m_analysisTime = DateTime.MinValue;
        private DateTime m_reviewTime = DateTime.MinValue;

        /// <summary>
        /// Copies every field, including the raw times, so IsAnalysised and IsReviewed follow the
        /// source.
        /// </summary>
        public void Copy(AuditInfo info)
        {
            this.Acquirer = info.Acquirer;
            this.m_acquireTime = info.m_acquireTime;
            this.Analyser = info.Analyser;
            this.m_analysisTime = info.m_analysisTime;
            this.Reviewer = info.Reviewer;
            this.m_reviewTime = info.m_reviewTime;
            this.ReviewComment = info.ReviewComment;
        }

        /// <summary>
        /// Takes only the review part and keeps this object's analysis data.
        /// </summary>
        public void CopyReviewInfo(AuditInfo info)
        {
            this.Reviewer = info.Reviewer;
            this.m_reviewTime = info.m_reviewTime;
            this.ReviewComment = info.ReviewComment;
        }

        public void CopyAnalysisInfo(AuditInfo info)
        {
            this.Analyser = info.Analyser;
            this.m_analysisTime = info.m_analysisTime;
        }

        /// <summary>设置触发Review的用户，Review的时间、审核字符。
        /// <remarks>如果该用户之前有不同的审核数据，那么会被该方法覆盖掉。</remarks>
        /// </summary>
        /// <param name="reviewer">审核者的名称。</param>
        /// <param name="comment">审核的字符串</param>
        /// <param name="reviewTime">审核时间</param>
        public void SetReviewInfo(String reviewer, String comment, DateTime reviewTime)
        {
            this.Reviewer = reviewer;
            // Passing DateTime.MinValue as reviewTime leaves IsReviewed false even when a reviewer
            // name is set.
            this.m_reviewTime = reviewTime;
            this.ReviewComment = comment;
        }

        public void ClearReviewInfo()
        {
            this.Reviewer = String.Empty;
            this.m_reviewTime = DateTime.MinValue;
            this.ReviewComment = String.Empty;
        }

        /// <summary>设置触发分析用户的名称及分析时间。
        /// </summary>
        /// <param name="analyser">分析者的名称。</param>
        /// <param name="analysisTime">分析时间</param>
        public void SetAnalysisInfo(String analyser, DateTime analysisTime)
        {
            this.Analyser = analyser;
            // As with reviews, DateTime.MinValue as analysisTime keeps IsAnalysised false.
            this.m_analysisTime = analysisTime;
        }

        public void ClearAnalysisInfo()
        {
            this.Analyser = String.Empty;
            this.m_analysisTime = DateTime.MinValue;
        }
    }
}
