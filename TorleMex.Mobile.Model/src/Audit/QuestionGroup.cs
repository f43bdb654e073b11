/*
 * Groups audit questions under a name, with header, footer, sort index and score totals; only
 * IsComplete raises a change notice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorleMex.Mobile.Model.Audit
{
    public class QuestionGroup : INotifyPropertyChanged
    {
        public List<Question> Questions { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Appends the question count when both Name and Questions are set, so "Pests" with 4
        /// questions gives "Pests (4)". Otherwise it returns Name alone, which may be null.
        /// </summary>
        public string NameCount { get { return Name != null && Questions != null ? string.Format("{0} ({1})", Name, Questions.Count) : Name; } }
        public string Header { get; set; }
        public string Footer { get; set; }
        public int GroupSortIndex { get; set; }
        public bool WasViewed { get; set; }
        private bool _isComplete;

        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                // Notifies only on an actual change, so setting the same value twice raises
                // nothing.
                if (_isComplete != value)
                {
                    _isComplete = value;
                    RaisePropertyChanged("IsComplete");
                }
            }
        }
        
        public int Score { get; set; }
        public int Total { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
