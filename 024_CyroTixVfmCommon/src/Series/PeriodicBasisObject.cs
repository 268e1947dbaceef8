/*
 * Holds a period basis text with a nullable planned flag, plus a selection state that raises
 * PropertyChanged only when it actually changes. Equality and hashing depend only on the planned
 * flag.
 */
namespace CyroTix.Vfm.Common.Series
{

	using System.ComponentModel;

	public class PeriodicBasisObject
	{
		private readonly string _periodBasis;
		private bool _isSelected;

		public PeriodicBasisObject(bool? periodBasisPlanned, string periodBasis)
		{
			PeriodBasisPlanned = periodBasisPlanned;
			_periodBasis = periodBasis;
		}

		public bool? PeriodBasisPlanned { get; set; }
		public string PeriodBasis => _periodBasis;
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				// Assigning the current value returns here, so no notification is raised.
				if (value == _isSelected)
				{
					return;
				}

				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		public override bool Equals(object obj)
		{

			var p = obj as PeriodicBasisObject;

			// PeriodBasis is not compared, so two objects with the same flag are equal, including
			// when both flags are null.
			if (p != null && p.PeriodBasisPlanned == PeriodBasisPlanned)
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// A null flag and false both hash to 0, and true hashes to 1.
		/// </summary>
		public override int GetHashCode() =>
			System.Convert.ToInt32(PeriodBasisPlanned);
	}
}
