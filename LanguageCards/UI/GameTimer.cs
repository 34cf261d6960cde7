/*
 * Measures study time for a game and reports a running total twice a second through the
 * UpdateDisplay event. A stopwatch counts the current stretch; each Stop adds that stretch to the
 * game's stored total and resets the stopwatch, so the display shows the stored total plus the
 * live stretch. Pause and Resume reuse Stop and Start, with a flag recording whether to restart.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using IxdaLix.Controls;


namespace LanguageCards.UI
{
    public class GameTimer : Component
    {
        private Game game;
        private Stopwatch stopwatch = new Stopwatch();
        private Timer timer = new Timer();
        /// <summary>
        /// True while timing runs, or when Pause was called during a run, so Resume knows whether
        /// to restart.
        /// </summary>
        private bool started;

        public event EventHandler<UpdateTextDisplayEventArgs> UpdateDisplay;

        public GameTimer() : base()
        {
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (this.UpdateDisplay != null)
            {
                this.UpdateDisplay(this, new UpdateTextDisplayEventArgs(FormatTimeSpan(this.stopwatch.Elapsed.Add(this.Game.TimeElapsed))));
            }
        }

        public static string FormatTimeSpan(TimeSpan timeSpan)
        {
            // Rebuilds the span from hours, minutes and seconds only, dropping days and fractions;
            // for example, 1 day 2:03:04.7 shows as 02:03:04.
            return new TimeSpan(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds).ToString();
        }

        public Game Game 
        {
            get
            {
                return this.game;
            }
            set
            {
                if (this.game != value)
                {
                    // Stopping first credits the running stretch to the old game before the game
                    // is replaced.
                    this.Stop();
                    this.game = value;
                    if (this.game != null)
                    {
                        this.timer_Tick(null, null);
                    }
                }
            }
        }

        public void Start()
        {
            if (this.game != null)
            {
                this.timer.Enabled = true;
                this.stopwatch.Start();
                this.started = true;
            }
        }

        public void Stop()
        {
            if (this.game != null)
            {
                this.timer.Enabled = false;
                this.stopwatch.Stop();
                this.started = false;
                this.timer_Tick(null, null);
                // The stretch must be added before Reset clears the stopwatch, or this stretch's
                // time would be lost.
                this.Game.AddTimeElapsed(this.stopwatch.Elapsed);
                this.stopwatch.Reset();
            }
        }

        public void Pause()
        {
            if (this.started)
            {
                this.Stop();
                // Stop cleared the flag; setting it again lets Resume restart the timing.
                this.started = true;
            }
        }

        public void Resume()
        {
            if (this.started)
            {
                this.Start();
            }
        }

    }
}
