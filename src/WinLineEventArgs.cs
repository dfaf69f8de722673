/*
 * Carries a winning PayLine together with loop and finished flags, fixed at construction.
 * Slotmachine hands these objects on to its OnLineWin subscribers unchanged.
 */
using System;
using Fruitizer.Logic;

namespace Fruitizer.Reels
{
    public class WinLineEventArgs : EventArgs
    {
        #region Fields

        private PayLine payLine;
        private bool loop;
        private bool finished;

        #endregion

        #region Properties

        public PayLine Line { get { return payLine; } }
        public bool Loop { get { return loop; } }
        public bool Finished { get { return finished; } }

        #endregion

        #region Ctor

        public WinLineEventArgs(PayLine payLine, bool loop, bool finished)
        {
            this.payLine = payLine;
            this.loop = loop;
            this.finished = finished;
        }

        #endregion
    }
}
