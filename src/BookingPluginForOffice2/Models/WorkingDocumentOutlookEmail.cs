/*
 * Tracks working and idle time for one Outlook email window with two markers: the start of the
 * running working session and the start of the current idle period. Update records focus changes,
 * and OnPeriodicUpdate refreshes the last modification time while the window is focused.
 * OnPeriodicUpdateIdle ends the session once inactivity reaches IdleAfterTime. Any new activity
 * ends the idle period and reopens a session if the window is focused. RealWorkingTime and
 * RealIdleTime add the running session or idle period to the stored totals. CloseSession freezes
 * the session at the idle point.
 */
#nullable enable
using System;

namespace BookingPluginForOffice2.Models {
    public class WorkingDocumentOutlookEmail : IEquatable<WorkingDocumentOutlookEmail>, ITrackedDocument {
        /// <summary>
        /// Date of the first time of the modification.
        /// </summary>
        public DateTime StartWorkingTime { get; set; }

        /// <summary>
        /// Working time of the previously send e-mail request.
        /// </summary>
        public decimal LastSentWorkingTime { get; set; } = new decimal();

        /// <summary>
        /// Manually added working time.
        /// </summary>
        public TimeSpan WorkingTimeManual { get; set; }

        /// <summary>
        /// Time of the last window activation.
        /// </summary>
        public DateTime LastActivateTime { get; set; }

        /// <summary>
        /// TIme of the last window deactivation.
        /// </summary>
        public DateTime LastDeactivateTime { get; set; }

        /// <summary>
        /// Setting this counts as activity: it can end an idle period and open a session. The
        /// getter returns the stored value unchanged.
        /// </summary>
        public DateTime LastModificationTime {
            get => _lastModificationTime;
            set => SetLastModificationTime(value);
        }

        /// <summary>
        /// Amount of time after which work on the document is considered idle.
        /// </summary>
        public TimeSpan IdleAfterTime { get; set; }

        /// <summary>
        /// Worked time.
        /// </summary>
        public TimeSpan RealWorkingTime => CalculateRealWorkingTime();

        /// <summary>
        /// Idle time.
        /// </summary>
        public TimeSpan RealIdleTime => CalculateRealIdleTime();

        public TimeSpan TimeToGoIdle => CalculateTimeToGoIdle();
        /// <summary>
        /// Stays false until a first activity time is recorded. Example: with IdleAfterTime 30s and
        /// last activity at 10:00:00, it becomes true at 10:00:30.
        /// </summary>
        private bool ShouldBeIdle {
            get {
                if (_lastModificationTime == DateTime.MinValue) {
                    return false;
                }

                var inactivityTime = DateTime.Now - _lastModificationTime;
                return inactivityTime >= IdleAfterTime;
            }
        }
        public string Name { get => Subject; set => Subject = value; }
        /// <summary>
        /// For example, 0.5 sent hours shows "Sent (0.5 [h])". Zero or less shows "New".
        /// </summary>
        public string State => LastSentWorkingTime > 0 ? $"Sent ({LastSentWorkingTime} [h])" : "New";
        public EmailRecipientList? Recipients { get; set; }
        public string Subject { get; set; }
        public object DocumentReference { get; set; }
        public int WindowMissingTicks { get; set; }
        public string EntryId { get; set; }
        public Guid SessionId { get; set; }
        public bool IsIncommingEmail { get; set; }
        public string Sender { get; set; }
        public string? SenderName { get; set; }
        public bool IsFocused { get; set; }
        public int Sensitivity { get; set; }
        /// <summary>
        /// These totals exclude the running session or idle period; the Calculate methods add those
        /// when read.
        /// </summary>
        private TimeSpan _totalWorkingTime = TimeSpan.Zero;
        private TimeSpan _totalIdleTime = TimeSpan.Zero;
        private DateTime _lastModificationTime = DateTime.MinValue;

        public WorkingDocumentOutlookEmail() {
            Initialize();
        }
        public WorkingDocumentOutlookEmail(object documentReference) {
            DocumentReference = documentReference;
            Initialize();
        }

        /// <summary>
        /// Activation counts as activity: it closes any idle period at the activation time and
        /// opens a session if none is running. Deactivation only clears focus and keeps the session
        /// open, so time keeps counting until idle.
        /// </summary>
        public void Update(DateTime? activatedAt = null, DateTime? deactivatedAt = null) {
            if (activatedAt != null) {
                InitializeLastModificationTimeIfNeeded((DateTime)activatedAt);
                LastActivateTime = (DateTime)activatedAt;
                IsFocused = true;

                // Idle time is counted up to the activation moment, and activation becomes the new
                // last activity, so the idle check restarts from it. Example: idle from 10:00:30
                // and activated at 10:02:00 adds 90s of idle time.
                if (_idleStartTime != null) {
                    _totalIdleTime += (DateTime)activatedAt - (DateTime)_idleStartTime;
                    _idleStartTime = null;
                    _lastModificationTime = (DateTime)activatedAt;
                }
                // A session opens only if none is running, so repeated activations do not restart
                // it.
                if (_currentSessionStart == null) {
                    _currentSessionStart = activatedAt;
                }
            }

            if (deactivatedAt != null) {
                InitializeLastModificationTimeIfNeeded((DateTime)deactivatedAt);
                LastDeactivateTime = (DateTime)deactivatedAt;
                IsFocused = false;
            }
        }
        /// <summary>
        /// While focused, each tick counts as activity, so the window does not go idle as long as
        /// ticks come more often than IdleAfterTime.
        /// </summary>
        public void OnPeriodicUpdate() {
            if (IsFocused == false) return;
            LastModificationTime = DateTime.Now;
        }
        public void OnPeriodicUpdateIdle() {
            // Runs once per idle period. Idle start is backdated to last activity plus
            // IdleAfterTime, and the session is credited only up to that point. Example: session
            // from 10:00:00, last activity 10:05:00, IdleAfterTime 30s gives idle from 10:05:30
            // and 5m30s of work, even if the tick comes later.
            if (ShouldBeIdle && _idleStartTime == null) {
                _idleStartTime = _lastModificationTime + IdleAfterTime;

                if (_currentSessionStart != null) {
                    var sessionDuration = (DateTime)_idleStartTime - (DateTime)_currentSessionStart;
                    _totalWorkingTime += sessionDuration;
                    _currentSessionStart = null;
                }
            }
        }
        private DateTime? _currentSessionStart = null;
        private DateTime? _idleStartTime = null;

        public void CloseSession() {
            // Already idle means the session was ended at its idle point, so nothing is left to
            // close.
            if (_idleStartTime != null) {
                return;
            }

            var now = DateTime.Now;
            var potentialIdleStart = _lastModificationTime + IdleAfterTime;

            // The idle point is capped at now, so closing early credits only elapsed time.
            // Example: last activity 10:00:00, IdleAfterTime 30s, closing at 10:00:10 sets idle
            // start to 10:00:10.
            if (potentialIdleStart > now) {
                potentialIdleStart = now;
            }

            _idleStartTime = potentialIdleStart;

            if (_currentSessionStart == null) {
                return;
            }

            // A session that started at or after the idle point adds nothing, so the total never
            // decreases.
            if (potentialIdleStart > _currentSessionStart) {
                var finalSessionDuration = potentialIdleStart - (DateTime)_currentSessionStart;
                _totalWorkingTime += finalSessionDuration;
            }

            _currentSessionStart = null;
        }
        /// <summary>
        /// Only text, direction and sender fields are compared; timing fields are ignored. Name
        /// reads Subject, so those two checks test the same value.
        /// </summary>
        public bool Equals(WorkingDocumentOutlookEmail? other) {
            if (other is null) return false;

            return Name == other.Name
                && Recipients == other.Recipients
                && Subject == other.Subject
                && IsIncommingEmail == other.IsIncommingEmail
                && Sender == other.Sender
                && SenderName == other.SenderName;
        }
        private void Initialize() {
            var now = DateTime.Now;

            InitializeLastModificationTimeIfNeeded(now);

            // IsFocused still has its default false during construction, so only
            // LastDeactivateTime is set and no session opens.
            if (IsFocused) {
                _currentSessionStart = now;
                LastActivateTime = now;
            }
            else {
                LastDeactivateTime = now;
            }
        }

        /// <summary>
        /// Only the first recorded time is kept, and it also fixes StartWorkingTime.
        /// </summary>
        private void InitializeLastModificationTimeIfNeeded(DateTime date) {
            if (_lastModificationTime == DateTime.MinValue) {
                _lastModificationTime = date;
                StartWorkingTime = date;
            }
        }

        private TimeSpan CalculateRealIdleTime() {
            var idleTime = _totalIdleTime;

            if (_idleStartTime != null) {
                idleTime += DateTime.Now - (DateTime)_idleStartTime;
            }

            return idleTime;
        }

        private TimeSpan CalculateRealWorkingTime() {
            var workingTime = _totalWorkingTime;

            // The running session counts only while no idle period is open.
            if (_currentSessionStart != null && _idleStartTime == null) {
                workingTime += DateTime.Now - (DateTime)_currentSessionStart;
            }

            return workingTime;
        }
        /// <summary>
        /// Gives the full IdleAfterTime before any activity, zero once idle, and otherwise the time
        /// left, never below zero. Example: IdleAfterTime 30s with last activity 12s ago gives 18s.
        /// </summary>
        private TimeSpan CalculateTimeToGoIdle() {
            if (_lastModificationTime == DateTime.MinValue) {
                return IdleAfterTime;
            }

            if (_idleStartTime != null) {
                return TimeSpan.Zero;
            }

            var inactivityTime = DateTime.Now - _lastModificationTime;
            var timeToGoIdle = IdleAfterTime - inactivityTime;

            return timeToGoIdle < TimeSpan.Zero ? TimeSpan.Zero : timeToGoIdle;
        }
        private void SetLastModificationTime(DateTime value) {
            // The first value only sets the time, and opens a session if the window is focused.
            // There is no idle period yet to close.
            if (_lastModificationTime == DateTime.MinValue) {
                _lastModificationTime = value;
                if (IsFocused) {
                    _currentSessionStart = value;
                }
                return;
            }

            // New activity ends an idle period and adds its length to the idle total.
            if (_idleStartTime != null) {
                _totalIdleTime += value - (DateTime)_idleStartTime;
                _idleStartTime = null;
            }

            // A session reopens only when focused, so activity on an unfocused window ends idle
            // without adding working time.
            if (IsFocused && _currentSessionStart == null) {
                _currentSessionStart = value;
            }

            _lastModificationTime = value;
        }
    }
}
