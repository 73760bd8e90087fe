/*
 * Shows a progress dialog that runs a BackgroundWorker for as long as it is displayed. OnLoad
 * resets the progress state, attaches the worker handlers and starts the worker with Argument. The
 * worker's three events are relayed to the form's own DoWork, ProgressChanged and
 * RunWorkerCompleted events, with the form as sender. Work code calls SetProgress, which skips
 * repeated values and reports through the worker, and the bar and message are updated unless a
 * subscriber marks the report Handled. On completion the form stores Result, maps the outcome to
 * DialogResult, detaches its handlers and closes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public class ReportProgressWithWorkerForm : ReportProgressForm
    {
        BackgroundWorker kBackgroundWorker;
        public ReportProgressWithWorkerForm()
        {
            this.DefaultMessage = "Veuillez patienter...";
            this.CancellingText = "Annulation...";
            // Reporting and cancellation are enabled because SetProgress calls ReportProgress and
            // the cancel click calls CancelAsync, and each throws InvalidOperationException when
            // its flag is off.
            this.BackgroundWorker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            this.CancelReportClick += new EventHandler(reportProgressWithBuildWorkerForm_CancelReportClick);
        }

        public object Argument { get; set; }
        public BackgroundWorker BackgroundWorker
        {
            get { return kBackgroundWorker; }
            // Moves the three handlers from any previous worker to the new one, so only the
            // current worker drives this form.
            private set
            {
                if (kBackgroundWorker != value)
                {
                    if (kBackgroundWorker != null)
                    {
                        kBackgroundWorker.DoWork -= new DoWorkEventHandler(backgroundWorker_DoWork);
                        kBackgroundWorker.ProgressChanged -= new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
                        kBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                    }
                    kBackgroundWorker = value;
                    kBackgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                    kBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
                    kBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                }
            }
        }
        /// <summary>
        /// The cancel click only raises this flag; stopping the work is left to DoWork subscribers
        /// that read it.
        /// </summary>
        public bool CancellationPending { get { return kBackgroundWorker.CancellationPending; } }
        public string CancellingText { get; set; }
        public string DefaultMessage { get; set; }
        public bool IsRunning { get { return this.BackgroundWorker != null && this.BackgroundWorker.IsBusy; } }
        public RunWorkerCompletedEventArgs Result { get; private set; }

        public event DoWorkEventHandler DoWork;
        public event ProgressChangedEventHandler ProgressChanged;
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        void OnDoWork(object sender, DoWorkEventArgs e)
        {
            if (this.DoWork != null)
                this.DoWork(this, e);
        }
        /// <summary>
        /// Wraps the report in the nested args type and returns its Handled flag; with no
        /// subscribers it returns false, so the default update runs.
        /// </summary>
        bool OnProgressChangedEventArgs(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (this.ProgressChanged != null)
            {
                ProgressChangedEventArgs pe;
                this.ProgressChanged(this, pe = new ProgressChangedEventArgs(e.ProgressPercentage, e.UserState));
                return pe.Handled;
            }
            return false;
        }
        void OnRunWorkerCompletedEventArgs(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.RunWorkerCompleted != null)
                this.RunWorkerCompleted(this, e);
        }

        /// <summary>
        /// Last percent and status sent through SetProgress, compared with new values to skip
        /// duplicate reports.
        /// </summary>
        private int lastPercent;
        private string lastStatus;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.Result = null;
            this.AllowCancel = true;
            this.ProgressValue = this.lastPercent = this.ProgressMinimum;
            this.Message = this.lastStatus = this.DefaultMessage;
            // Detaching before attaching keeps each handler attached once, even when the form is
            // shown again with the same worker; removing a handler that is not attached does
            // nothing.
            this.BackgroundWorker.DoWork -= new DoWorkEventHandler(backgroundWorker_DoWork);
            this.BackgroundWorker.ProgressChanged -= new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            this.BackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            this.BackgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            this.BackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            this.BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            this.BackgroundWorker.RunWorkerAsync(this.Argument);
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.OnDoWork(sender, e);
        }
        void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (!this.OnProgressChangedEventArgs(sender, e))
            {
                // Clamps into the bar's range: with a range of 0 to 100, a report of 150 shows 100
                // and one of -5 shows 0.
                this.ProgressValue = Math.Min(Math.Max(e.ProgressPercentage, this.ProgressMinimum), this.ProgressMaximum);
                // Once cancellation is requested, status texts from later reports are ignored.
                if (e.UserState != null && !this.BackgroundWorker.CancellationPending)
                {
                    this.Message = e.UserState.ToString();
                }
            }
        }
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Result is kept so the caller can read Error, Cancelled or the work's result after
            // the dialog closes.
            this.Result = e;
            // An error maps to Abort, a cancellation to Cancel and normal completion to OK.
            if (e.Error != null)
            {
                this.DialogResult = DialogResult.Abort;
            }
            else if (e.Cancelled)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }

            // Once detached, the worker raises nothing more into this form until a later OnLoad
            // attaches the handlers again.
            this.BackgroundWorker.DoWork -= new DoWorkEventHandler(backgroundWorker_DoWork);
            this.BackgroundWorker.ProgressChanged -= new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            this.BackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

            this.Visible = false;
            this.Close();

            // Subscribers are notified only after the form has been hidden and closed.
            this.OnRunWorkerCompletedEventArgs(sender, e);
        }
        void reportProgressWithBuildWorkerForm_CancelReportClick(object sender, EventArgs e)
        {
            this.BackgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Skipped when the status equals the last one or cancellation is pending; otherwise sent
        /// with a percentage one below ProgressMinimum.
        /// </summary>
        public void SetProgress(string status)
        {
            if (status != this.lastStatus && !kBackgroundWorker.CancellationPending)
            {
                this.lastStatus = status;
                this.kBackgroundWorker.ReportProgress(ProgressMinimum - 1, status);
            }
        }
        public void SetProgress(int percent)
        {
            // Only a changed percentage is reported; unlike the status overloads, this one does
            // not check for pending cancellation.
            if (percent != this.lastPercent)
            {
                this.lastPercent = percent;
                this.kBackgroundWorker.ReportProgress(percent);
            }
        }
        public void SetProgress(int percent, string status)
        {
            // && binds tighter than ||, so a changed percent is always reported, while a changed
            // status alone is reported only when no cancellation is pending; with last values 40
            // and "A", a call with 40 and "B" during cancellation sends nothing.
            if (percent != this.lastPercent || status != this.lastStatus && !kBackgroundWorker.CancellationPending)
            {
                this.lastPercent = percent;
                this.lastStatus = status;
                this.kBackgroundWorker.ReportProgress(percent, status);
            }
        }

        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
        /// <summary>
        /// Adds Handled to the framework's progress args; a ProgressChanged subscriber sets it to
        /// stop the form's own bar and message update.
        /// </summary>
        public class ProgressChangedEventArgs : System.ComponentModel.ProgressChangedEventArgs
        {
            public ProgressChangedEventArgs(int progressPercentage, object userState, bool Handled) : base(progressPercentage, userState) { this.Handled = Handled; }
            public ProgressChangedEventArgs(int progressPercentage, object userState) : base(progressPercentage, userState) { this.Handled = false; }

            [DefaultValue(false)]
            public bool Handled { get; set; }
        }
    }
}
