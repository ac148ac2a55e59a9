/*
 * Pairs a special price with the program it advertises, and raises PropertyChanged on each change
 * so bound views can refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelroRix.Model.Items
{
    public class Coupon : INotifyPropertyChanged
    {


        private string _specialPrice;

        /// <summary>
        /// The program that is activated/advertised with this coupon
        /// </summary>
        private ProgramView _programView;

        public ProgramView ProgramView
        {
            get
            {
                return _programView;
            }

            set
            {
                // The event fires on every assignment, even when the new value equals the old one.
                _programView = value;
                OnPropertyChanged();
            }
        }

        public string SpecialPrice
        {
            get { return _specialPrice; }
            set
            {
                _specialPrice = value;
                OnPropertyChanged();
            }
        }

        public Coupon(string specialPrice, ProgramView programView)
        {
            // Assigning through the properties also raises PropertyChanged, though no listener can
            // be attached yet.
            SpecialPrice = specialPrice;
            this.ProgramView = programView;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling setter's name, so setters pass no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
