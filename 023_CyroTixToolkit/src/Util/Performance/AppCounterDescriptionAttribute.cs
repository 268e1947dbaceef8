using System;

namespace CyroTix.Toolkit.Util.Performance
{
	/// <summary>
	/// Describes an <see cref="AppCounter"/>: what it measures, in which unit, and for averages the two counters it is computed from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class AppCounterDescriptionAttribute : Attribute
	{
		/// <summary>
		/// A counter of occurrences.
		/// </summary>
		public AppCounterDescriptionAttribute(string description)
			: this(description, AppCounterValueType.Count)
		{
		}

		/// <summary>
		/// A counter of the given unit.
		/// </summary>
		public AppCounterDescriptionAttribute(string description, AppCounterValueType valueType)
		{
			Description = description;
			ValueType = valueType;
		}

		/// <summary>
		/// An average: <paramref name="sum"/> divided by <paramref name="count"/>.
		/// </summary>
		public AppCounterDescriptionAttribute(string description, AppCounter sum, AppCounter count)
			: this(description, AppCounterValueType.Average)
		{
			Sum = sum;
			Count = count;
		}

		/// <summary>
		/// What the counter measures.
		/// </summary>
		public string Description { get; }

		/// <summary>
		/// Unit of the counter.
		/// </summary>
		public AppCounterValueType ValueType { get; }

		/// <summary>
		/// For an average: the counter that is divided.
		/// </summary>
		public AppCounter Sum { get; }

		/// <summary>
		/// For an average: the counter divided by.
		/// </summary>
		public AppCounter Count { get; }
	}
}
