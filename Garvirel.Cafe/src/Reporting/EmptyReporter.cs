using System;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.Reporting
{
	/// <summary>
	/// Represents a reporter that does nothing.
	/// </summary>
	[Serializable]
	public class EmptyReporter : IReporter
	{
		#region Events

		event EventHandler IReporter.RunningChanged
		{
			// Handlers are discarded on add and ignored on remove, so subscribers are never raised
			// and no reference to them is kept.
			add { }
			remove { }
		}

		event EventHandler IReporter.StatusChanged
		{
			add { }
			remove { }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets whether this instance is disposed.
		/// </summary>
		public bool IsDisposed
		{
			get; private set;
		}

		object IReporter.SyncRoot
		{
			// No lock object is provided; a C# lock statement on this null value throws, so
			// callers must not lock on it.
			get { return null; }
		}

		ReportingLevel IReporter.ReportingLevel
		{
			get { return ReportingLevel.Disabled; }
		}

		string IReporter.ReportPath
		{
			get { return null; }
		}

		bool IReporter.IsRunning
		{
			get { return false; }
		}

		string IReporter.Status
		{
			get { return null; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Closes the reporter.
		/// </summary>
		public void Close()
		{
			Dispose();
		}

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{
			// Setting the flag again is harmless, so repeated Dispose or Close calls are allowed.
			IsDisposed = true;
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		void IReporter.GenerateReports(Scenario scen, ReportingData data, ModelingSettings settings)
		{
			// The only work is the disposed check; no report is produced.
			ThrowHelper.ThrowIfDisposed(this);
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		void IReporter.SafeGenerateReports(Scenario scen, ReportingData data, ModelingSettings settings)
		{
			ThrowHelper.ThrowIfDisposed(this);
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		void IReporter.CancelReporting()
		{
			ThrowHelper.ThrowIfDisposed(this);
		}

		#endregion
	}
}
