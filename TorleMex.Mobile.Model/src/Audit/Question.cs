/*
 * Models one audit question for a bound view. TextValue and SelectedChoice both read and write the
 * same Answer.RawValue, so they are two views of one stored string. Replacing Answer raises
 * notices for Answer, TextValue and SelectedChoice so that bound controls refresh. A choice list
 * of exactly three entries is put in True, False, N/A order when it is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorleMex.Mobile.Model.Audit
{
    public class Question : INotifyPropertyChanged
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string QuestionText { get; set; }
        public string QuestionDetail { get; set; }
        public string ValueType { get; set; }
        public string TypeName { get; set; }

        public Choice SelectedChoice
        {
            get
            {
                // Returns null for free-form text questions, or when there are no choices or no
                // answer. Otherwise it returns the first choice whose text equals RawValue, or
                // null if none does.
                if (Choices == null || "Free Form Text" == TypeName || Answer == null)
                    return null;
                return Choices.Where(w => w.ChoiceValue == Answer.RawValue).FirstOrDefault();
            }
            set
            {
                // With no Answer the selection is dropped without notice; a null value clears the raw value.
                if (Answer != null)
                {
                    Answer.RawValue = value != null ? value.ChoiceValue : null;
                    RaisePropertyChanged("SelectedChoice");
                }
            }
        }

        private Answer _answer;
        public Answer Answer
        {
            get { return _answer; }
            set
            {
                _answer = value;
                RaisePropertyChanged("Answer");
                RaisePropertyChanged("TextValue");
                RaisePropertyChanged("SelectedChoice");
            }
        }

        public string TextValue
        {
            get { return Answer != null ? Answer.RawValue : null; }
            // Ignored while Answer is null; only TextValue's notice is raised here.
            set
            {
                if (Answer != null)
                {
                    Answer.RawValue = value;
                    RaisePropertyChanged("TextValue");
                }
            }
        }

        private List<Choice> _choices;
        public List<Choice> Choices
        {
            get { return _choices; }
            set
            {
                _choices = value;
                // Only a list of exactly three is sorted. The sort happens in place, so the
                // caller's list object is reordered too; lists of any other size keep their order.
                if (_choices != null && _choices.Count == 3)
                {
                    _choices.Sort(new YesNoComparer());
                }
            }
        }


        public class YesNoComparer : Comparer<Choice>
        {
            public override int Compare(Choice x, Choice y)
            {
                int xv = ChoiceToInt(x.ChoiceValue);
                int yv = ChoiceToInt(y.ChoiceValue);
                return xv.CompareTo(yv);
            }


            /// <summary>
            /// Maps "True" to 0, "False" to 1, "N/A" to 2 and any other text to 10. For example,
            /// N/A, True, False sorts to True, False, N/A, and unknown values go last.
            /// </summary>
            private int ChoiceToInt(string value)
            {
                switch (value)
                {
                    case "True":
                        return 0;
                    case "False":
                        return 1;
                    case "N/A":
                        return 2;
                }
                return 10;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
