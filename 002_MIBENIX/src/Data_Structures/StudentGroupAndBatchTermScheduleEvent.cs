/*
 * Three bindable data classes model student group types, student groups and batch term schedule
 * events for a WPF view. Each setter stores its value and raises PropertyChanged so bound controls
 * refresh. Computed display strings are notified together with the field they are derived from.
 * StudentGroup fetches its member IDs through DBClient on demand and keeps the last result in a
 * public field. BatchTermScheduleEvent holds an optional start and end date, decides from which
 * dates are set whether it spans several days, and can clone itself or build an event starting on
 * its own end date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Net.Mail;

using LORVOTIA.WPF;
using MIBENIX.DB_Manager;
using System.Dynamic;
using System.Windows.Controls;


namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A category of student groups tied to a batch, whose flag selects the "Mutually exclusive" or
    /// "Intersecting" label.
    /// </summary>
    public class StudentGroupType : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with no subscribers the setters
        /// just store the value.
        /// </summary>
        private void NotifyPropertyChanged(String propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        public int TypeID { get;set; }
        public Batch Batch { get; set; }

        private string _TypeName = string.Empty;
        public string TypeName
        {
            get { return _TypeName; }
            set 
            { 
                _TypeName = value;
                NotifyPropertyChanged("TypeName");
            }
        }

        private bool _IsMutuallyExlusive = false;
        public bool IsMutuallyExlusive
        {
            get { return _IsMutuallyExlusive; }
            set 
            { 
                _IsMutuallyExlusive = value;
                NotifyPropertyChanged("IsMutuallyExlusive");
                // strIsMutuallyExlusive has no backing field, so it must be notified here or bound
                // labels keep the old text.
                NotifyPropertyChanged("strIsMutuallyExlusive");
            }
        }

        public string strIsMutuallyExlusive { get { if (_IsMutuallyExlusive) { return "Mutually exclusive"; } else { return "Intersecting"; } } }

        /// <summary>
        /// Starts as "Academic" until a value is assigned.
        /// </summary>
        private string _TypeDomain = "Academic";
        public string TypeDomain
        {
            get { return _TypeDomain; }
            set 
            { 
                _TypeDomain = value;
                NotifyPropertyChanged("TypeDomain");
            }
        }

        private string _Description = string.Empty;
        public string Description
        {
            get { return _Description; }
            set 
            { 
                _Description = value;
                NotifyPropertyChanged("Description");
            }
        }
    }

    public class StudentGroup : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        public int GroupID { get; set; }
        public StudentGroupType GroupType { get; set; }
        private string _GroupName = string.Empty;
        public string GroupName
        {
            get { return _GroupName; }
            set 
            { 
                _GroupName = value;
                NotifyPropertyChanged("GroupName");
            }
        }

        /// <summary>
        /// Stays null until GetMembers runs; afterwards it holds the last fetched list, which is
        /// not refreshed on its own.
        /// </summary>
        public List<int> Members = null;

        private int _Priority = 1;
        public int Priority
        {
            get
            {
                return _Priority;
            }
            set
            {
                _Priority = value;
                NotifyPropertyChanged("Priority");
            }
        }

        private string _Description = string.Empty;
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// -1 is the starting ID until another value is assigned.
        /// </summary>
        public StudentGroup()
        {
            GroupID = -1;
        }

        /// <summary>
        /// Queries DBClient on every call, overwrites the Members cache with the result and returns
        /// that same list.
        /// </summary>
        public List<int> GetMembers()
        {
            Members = DBClient.GetGroupMemberIDs(this);
            return Members;
        }
    }


    public class BatchTermScheduleEvent : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        public int EventID { get; set; }
        public Batch Batch { get; set; }
        public int Term { get; set; }

        private string _EventName =string.Empty;
        public string EventName
        {
            get { return _EventName; }
            set 
            { 
                _EventName = value;
                // An empty property name tells WPF bindings that all properties may have changed,
                // so every bound value on this event is re-read, not only EventName.
                NotifyPropertyChanged("");
            }
        }

        private DateTime? _EventDate = null;
        public DateTime? EventDate
        {
            get { return _EventDate; }
            set 
            { 
                _EventDate = value;
                NotifyPropertyChanged("EventDate");
                // FormattedEventDate is computed from _EventDate, so it is notified here too.
                NotifyPropertyChanged("FormattedEventDate");
            }
        }

        public string FormattedEventDate
        {
            get 
            { 
                if (_EventDate == null) 
                {
                    return "Not set";
                }
                // Gives the weekday name, two-digit day, full month name and four-digit year, with
                // names taken from the current culture.
                return _EventDate.Value.ToString("dddd, dd MMMM yyyy");
            }
        }
        

        private DateTime? _EventEndDate = null;

        public DateTime? EventEndDate
        {
            get { return _EventEndDate; }
            set 
            { 
                _EventEndDate = value;
                NotifyPropertyChanged("EventEndDate");
                NotifyPropertyChanged("FormattedEventEndDate");
            }
        }

        public string FormattedEventEndDate
        {
            get
            {
                if (_EventEndDate == null)
                {
                    return "Not set";
                }
                return _EventEndDate.Value.ToString("dddd, dd MMMM yyyy");
            }
        }
        

        /// <summary>
        /// True when either date is missing, so an event with only a start date, or none, counts as
        /// single-day; it is always the opposite of IsMultiDayEvent.
        /// </summary>
        public bool IsSingleDayEvent
        {
            get
            {
               return (_EventDate == null || _EventEndDate == null);
            }
        }

        public bool IsMultiDayEvent
        {
            get
            {
                // Needs both dates set; their order is not checked, so an end before the start
                // still counts as multi-day.
                return (_EventDate != null && _EventEndDate != null);
            }
        }


        /// <summary>
        /// Only stored here and carried over unchanged by the copy methods.
        /// </summary>
        private int _TagColorIndex = 0;
        public int TagColorIndex
        {
            get
            {
                return _TagColorIndex;
            }
            set
            {
                _TagColorIndex = value;
                NotifyPropertyChanged("TagColorIndex");
            }
        }

        private string _Remarks = string.Empty;
        public string Remarks
        {
            get { return _Remarks; }
            set
            {
                _Remarks = value;
                NotifyPropertyChanged("Remarks");
                NotifyPropertyChanged("RemarksFinal");
            }
        }

        /// <summary>
        /// Returns a placeholder when Remarks is null or empty, so bound views never show a blank.
        /// </summary>
        public string RemarksFinal
        {
            get
            {
                if (!String.IsNullOrEmpty(_Remarks))
                {
                    return _Remarks;
                }
                else
                {
                    return "No remarks set";
                }
            }
        }

        /// <summary>
        /// Plain field without notification; none of the copy methods set it, so copies start with
        /// LinkedEvent null.
        /// </summary>
        public BatchTermScheduleEvent LinkedEvent=null;


        public BatchTermScheduleEvent()
        {

        }

        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged is raised during construction;
        /// EventID, Batch and Term keep their defaults.
        /// </summary>
        public BatchTermScheduleEvent(string event_name, DateTime? event_date, DateTime? event_enddate, string remarks, int tag_color_index)
        {
            _EventName = event_name;
            _EventDate = event_date;
            _EventEndDate = event_enddate;
            _Remarks = remarks;
            _TagColorIndex = tag_color_index;
        }
        /// <summary>
        /// Copies only name, dates, remarks and tag color; EventID, Batch, Term and LinkedEvent are
        /// not carried over.
        /// </summary>
        public BatchTermScheduleEvent Copy()
        {

            return new BatchTermScheduleEvent(this._EventName, this._EventDate, this._EventEndDate,  this._Remarks, this._TagColorIndex);
        }

        /// <summary>
        /// The result starts on this event's end date and has no end date, so it is single-day; if
        /// EventEndDate is null the result has no dates at all.
        /// </summary>
        public BatchTermScheduleEvent CopyAsEndEvent()
        {

            return new BatchTermScheduleEvent(this._EventName,  this.EventEndDate,null, this._Remarks, this._TagColorIndex);
        }

        /// <summary>
        /// Fills an existing object through its property setters, so copy_to raises change
        /// notifications for each field, and the EventName assignment triggers a full refresh;
        /// copy_to must not be null.
        /// </summary>
        public void CopyAsEndEvent(BatchTermScheduleEvent copy_to)//More efficient method...no unnecesary allocation of memory.
        {
            copy_to.EventName = this.EventName;
            copy_to.EventDate = this.EventEndDate;
            copy_to.EventEndDate = null;
            copy_to.Remarks = this.Remarks;
            copy_to.TagColorIndex = this.TagColorIndex;
        }

        
    }
}
