using System;
using System.Collections;
using System.Collections.Generic;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.Reporting
{
	/// <summary>
	/// Provides a base implementation for an <see cref="IEnumerable{T}"/>
	/// of <see cref="Object"/> arrays that represent report data lines.
	/// </summary>
	[Serializable]
	public abstract class ReportDataGenerator : IEnumerable<object[]>
	{
		private DataGeneratorFlags _flags;
		/// <summary>
		/// This one buffer is shared by all lines; derived classes must call ClearBuffer before
		/// building each line, or values carry over.
		/// </summary>
		private readonly List<object> _valuesBuffer = new List<object>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportDataGenerator"/> class.
		/// </summary>
		public ReportDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings)
		{
			Scenario = scen;
			Data = data;
			Settings = settings;
			// _flags still holds its default value here, so these filters match the unset flags
			// until Flags is assigned a different value. data must not be null.
			DataFilters = data.GetDataFilters(_flags.HasReclassified());
		}

		#region Properties

		/// <summary>
		/// Gets or sets the flags of this instance.
		/// </summary>
		public DataGeneratorFlags Flags
		{
			get { return _flags; }
			set
			{
				// Filters are rebuilt only on a real change; assigning the current value keeps the
				// existing filters.
				if (_flags != value)
				{
					_flags = value;
					DataFilters = Data.GetDataFilters(_flags.HasReclassified());
				}
			}
		}

		/// <summary>
		/// Gets the scenario that this generator creates data for.
		/// </summary>
		protected Scenario Scenario { get; private set; }

		/// <summary>
		/// Gets the reporting data of this instance.
		/// </summary>
		protected ReportingData Data { get; private set; }

		/// <summary>
		/// Gets the current modeling settings.
		/// </summary>
		protected ModelingSettings Settings { get; private set; }

		/// <summary>
		/// Gets the data filters used by this instance.
		/// </summary>
		protected DataFilters DataFilters { get; private set; }

		/// <summary>
		/// Gets whether to write year totals.
		/// </summary>
		protected virtual bool WriteYearTotals
		{
			get { return false; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets an enumerator that iterates the data lines in this data set.
		/// </summary>
		public virtual IEnumerator<object[]> GetEnumerator()
		{
			// The range is rebuilt on each enumeration, so MinYear, MaxYear and WriteYearTotals
			// are read at that time.
			var years = CreateYearRange();

			foreach (var year in years)
			{
				// When WriteYearTotals is true, the last call receives a null year, which derived
				// classes must handle as the totals row.
				var iterator = GetYearEnumerator(year);

				while (iterator.MoveNext())
				{
					yield return iterator.Current;
				}
			}
		}

		/// <summary>
		/// Gets an enumerator that iterates the data lines in a specific year.
		/// </summary>
		protected abstract IEnumerator<object[]> GetYearEnumerator(int? year);

		/// <summary>
		/// Creates a sequence of years that will be used to extract data from the <see cref="Data"/>.
		/// </summary>
		protected virtual Range CreateYearRange()
		{
			return new Range(Data.MinYear, Data.MaxYear, WriteYearTotals);
		}

		/// <summary>
		/// Resets the collection of buffered values.
		/// </summary>
		protected void ClearBuffer()
		{
			_valuesBuffer.Clear();
		}

		/// <summary>
		/// Appends a value to the collection of buffered values.
		/// </summary>
		protected internal void AppendBuffer(object value)
		{
			_valuesBuffer.Add(value);
		}

		/// <summary>
		/// Appends a value to the collection of buffered values repeatedly.
		/// </summary>
		protected internal void AppendBuffer(object value, int count)
		{
			// A count of zero or less appends nothing; the same object reference is added count
			// times.
			for (int i = 0; i < count; i++)
			{
				AppendBuffer(value);
			}
		}

		/// <summary>
		/// Appends an empty string to the collection of buffered values repeatedly.
		/// </summary>
		protected internal void AppendEmpty(int count)
		{
			for (int i = 0; i < count; i++)
			{
				_valuesBuffer.Add(string.Empty);
			}
		}

		/// <summary>
		/// Gets all the buffered values accumulated by the generator.
		/// </summary>
		protected object[] GetBuffer()
		{
			// ToArray copies the values, so a row already returned is unaffected by a later
			// ClearBuffer or AppendBuffer.
			return _valuesBuffer.ToArray();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
