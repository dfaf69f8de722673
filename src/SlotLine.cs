/*
 * Runs one reel column of the slot machine. It keeps a strip of symbol ids in a VirtualReel and
 * spins it by lowering SpinPosition on each Update, then settles on the outcome with a short
 * overshoot and return. Spin builds the strip from the parent's PARSheet, with the new result near
 * its start and the previous result near its end, so the reel scrolls from the old symbols to the
 * new ones; Stop cuts the travel short. At rest, Draw paints the RowCount stored stops straight
 * from the parent's symbol sheet instead of the strip. The parent Slotmachine supplies the
 * PARSheet, the stop values and the Feature flag, and PlayBonusReelrun uses its scatter count to
 * switch bonus-reel overlays and teaser sounds across reels.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using Fruitizer.Logic;
using Fruitizer.Objects;

namespace Fruitizer.Reels
{
    public class SlotLine : Widget
    {
        /// <summary>
        /// Set by casting the parent in the constructor, so a parent of any other type throws
        /// there.
        /// </summary>
        private Slotmachine slotMachine;
        /// <summary>
        /// Symbol ids of the whole strip handed to virtualReel. Its length comes from the
        /// constructor, and each Spin replaces it with an array sized by the spin order.
        /// </summary>
        private int[] slots;
        /// <summary>
        /// spinningFlag is set during constant-speed travel and stopFlag during the settle
        /// sequence. State 15 clears both.
        /// </summary>
        private bool spinningFlag;
        private bool stopFlag;
        private bool breakFlag;
        /// <summary>
        /// SpinPosition at which the outcome rests. Spin sets it to RowCount * Height.
        /// </summary>
        private int stopValue;
        /// <summary>
        /// Pixels still to travel before the snap. Each travelling Update lowers it by speed.
        /// </summary>
        private int distance;
        /// <summary>
        /// Pixels subtracted from SpinPosition and distance on each Update.
        /// </summary>
        private int speed;
        /// <summary>
        /// Makes OnStop fire only once per spin.
        /// </summary>
        private bool stopEventTriggered;
        private bool stopped;
        private int lineIndex;
        private VirtualReel virtualReel;

        private Texture2D textureLight;

        /// <summary>
        /// -1 during travel, then 0, 2, 3, 4, 5 and 15 in the settle sequence.
        /// </summary>
        private int state;
        private bool blur;
        private bool spinEnd;
        private Vector2 position;

        /// <summary>
        /// Overshoot measured at state 4, used to ease the reel back to stopValue.
        /// </summary>
        private int offs;
        /// <summary>
        /// Visible symbol ids, top row first. Static drawing and CopyTo read from these, not from
        /// the strip.
        /// </summary>
        private int[] stops = new int[ReelInfo.RowCount];
        /// <summary>
        /// Rows marked animated are left out of the static draw, and any animated row can switch
        /// Draw back to the strip.
        /// </summary>
        private bool[] animated = new bool[ReelInfo.RowCount];
        /// <summary>
        /// Rows whose flag is false are dimmed by DrawLight in the static draw.
        /// </summary>
        private bool[] light = new bool[ReelInfo.RowCount];
        /// <summary>
        /// Passed by ref to GenerateStripe and stored in SlotMatrix.ReelIndex.
        /// </summary>
        private int reelIndex = -1;
        private TimeBasedAnimation animation = new TimeBasedAnimation();

        private Texture2D textureBonusReel;
        private bool showbonusreel = false;
        /// <summary>
        /// Mirrors the last SetBonusReel value. In feature mode PlayBonusReelrun skips locked
        /// reels.
        /// </summary>
        private bool locked = false;
        private TimeBasedAnimation animationbonusreel = new TimeBasedAnimation();

        private SymbolMovieAnimation animationReelrun;

        public override Vector2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public int SlotX
        {
            get { return (int)this.Position.X; }
        }

        public int SlotY(int index)
        {
            // For example, Position.Y 40, Height 100 and index 2 give 240.
            return (int)this.Position.Y + index * ReelInfo.Height;
        }

        public SlotSymbol Symbol(int index)
        {
            // Reads the stored stop rather than the strip, so it already shows the result while
            // the reel is still spinning.
            return (SlotSymbol)this.stops[index];
        }

        public void SwitchSymbol(int index, SlotSymbol symbol)
        {
            // Changes only the static stop. The strip drawn while spinning is untouched, and
            // CopyTo picks up the new symbol.
            this.stops[index] = (int)symbol;
        }

        public bool IsSpinning
        {
            // Stays true through the whole settle sequence, not just the travel, until state 15
            // clears both flags.
            get { return this.spinningFlag || this.stopFlag; }
        }

        public bool IsLocked
        {
            get { return this.locked; }
        }

        public int LineIndex
        {
            get { return this.lineIndex; }
        }

        public bool Stopped
        {
            get { return this.stopped; }
        }

        public bool Light(int slot)
        {
            return this.light[slot];
        }

        /// <summary>
        /// Raised on the first Update of the settle sequence, before the reel has come to rest.
        /// Stopped turns true only later, at state 15.
        /// </summary>
        public event EventHandler OnStop;

        public SlotLine(IWidgetManager manager, IWidget parent, int lineIndex) : base (manager,parent)
        {
            this.slotMachine = (Slotmachine)parent;
            this.lineIndex = lineIndex;

            // All rows start lit, so nothing is dimmed until SwitchLight turns a row off.
            for (int i = 0; i < ReelInfo.RowCount; i++)
            {
                this.light[i] = true;
            }

            this.slots = new int[ 4 * ReelInfo.RowCount + lineIndex * (ReelInfo.RowCount + 3)];

            this.virtualReel = new VirtualReel(4 * ReelInfo.RowCount + lineIndex * (ReelInfo.RowCount + 3),slotMachine);
            // Enabled by Spin during feature spins and drawn by DrawReelRun. Its content is loaded
            // only through LoadFeatureContent.
            this.animationReelrun = new SymbolMovieAnimation("Games/Fruitizer/Symbols/animation_reelrun", 14, 15, SlotAnimationType.None);
            this.animationReelrun.Type = AnimationType.RunOnce;
        }

        public override void LoadContent(ContentManager content)
        {
            this.textureLight = content.Load<Texture2D>("Core/Textures/blank");
            this.textureBonusReel= content.Load<Texture2D>("Games/Fruitizer/Textures/bonusreel");

            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            this.textureLight = null;
            this.textureBonusReel = null;

            base.UnLoadContent();
        }

        public void LoadFeatureContent(ContentManager content)
        {
            this.animationReelrun.LoadContent(content);
        }

        public void UnloadFeatureContent()
        {
            this.animationReelrun.ReleaseContent();
        }

        public void SetBonusReel(bool value)
        {
            // Fades the overlay in over 200 ms with direction 1, or out over 100 ms with direction
            // -1. Update hides the overlay once the fade-out has finished, while locked follows
            // the value at once.
            if (value)
            {
                this.showbonusreel = true;
                this.animationbonusreel.Start(TimeSpan.FromMilliseconds(200), 1);
            }
            else
            {
                this.animationbonusreel.Start(TimeSpan.FromMilliseconds(100), -1);
            }
            locked = value;
        }
            
        public override void Update(GameTime gameTime)
        {
            animationbonusreel.Update(gameTime);
            this.animationReelrun.Update(gameTime);

            // Hides the overlay only after a fade-out has ended, so an ended fade-in leaves it
            // shown.
            if (!this.animationbonusreel.Enabled && this.animationbonusreel.Direction < 0)
            {
                this.showbonusreel = false;
            }

            if (this.spinningFlag || this.stopFlag)
            {
                // Settle sequence, one step per Update. The travel block below still runs
                // afterwards in the same Update and applies whatever speed the step set.
                if (this.stopFlag && !this.breakFlag)
                {
                    switch (this.state)
                    {
                        case 0:
                            //stop
                            this.speed = 70;
                            this.state = 2;
                            break;
                        case 1:
                            //set-up
                            this.speed = 30;
                            this.state = 3;
                            break;
                        case 2:
                            //up
                            this.speed = 10;
                            this.state = 3;
                            break;
                        case 3:
                            //max
                            this.speed = 0;
                            this.blur = false;
                            // A 10 ms pause before the bounce back.
                            this.animation.Start(TimeSpan.FromMilliseconds(10), 1);
                            this.state = 4;
                            break;
                        case 4:
                            //step 1
                            this.animation.Update(gameTime);
                            if (!this.animation.Enabled)
                            {
                                this.state = 5;
                                // offs is stopValue minus the current position, which is 80 after
                                // the overshoot above.
                                this.offs = this.stopValue - this.virtualReel.SpinPosition;
                                this.animation.Start(TimeSpan.FromMilliseconds(190), -1);
                            }
                            break;
                        case 5:
                            //step 2
                            this.animation.Update(gameTime);
                            if (!this.animation.Enabled)
                            {
                                this.state = 15;//stop
                            }
                            this.speed = 0;
                            // At animation.Position 1 this gives the overshot position and at 0
                            // exactly stopValue. For example, offs 80 and Position 0.5 give
                            // stopValue - 40.
                            this.virtualReel.SpinPosition = this.stopValue - (int)Math.Round(this.offs * this.animation.Position);
                            break;
                        case 15:
                            //stop
                            this.stopFlag = false;
                            this.spinningFlag = false;
                            this.breakFlag = false;
                            // Forces the exact stop position, whatever the rounding in state 5
                            // left.
                            this.virtualReel.SpinPosition = this.stopValue;
                            this.stopped = true;
                            this.speed = 0;
                            break;
                    }
                    // Runs on the first pass through the switch after the snap, so listeners hear
                    // of the stop while the overshoot is still to come.
                    if (!this.stopEventTriggered)
                    {
                        this.stopEventTriggered = true;
                        if (this.OnStop != null)
                        {
                            this.OnStop(this, EventArgs.Empty);
                        }
                    }
                }

                // Travel ends once distance is used up. Requiring state -1 keeps this from firing
                // again during the settle, where distance stays at or below zero.
                if (this.distance <= 0 && this.state == -1)
                {
                    // Snaps to the outcome. Because speed is reset to 0 first, the subtraction
                    // below leaves the position unchanged.
                    virtualReel.SpinPosition = this.stopValue;
                    this.stopFlag = true;
                    this.spinningFlag = false;
                    this.speed = 0;
                    this.blur = false;
                    this.virtualReel.SpinPosition -= this.speed;

                    // A true result means a teaser sound took over, so the ordinary stop sound is
                    // skipped for this reel.
                    if (!this.PlayBonusReelrun())
                    {
                        if (!this.stopped && !this.slotMachine.Stopped)
                        {
                            // Reel 0 plays "reelstop" and the others append their index, so reel 2
                            // plays "reelstop2".
                            if (this.lineIndex == 0)
                            {
                                this.manager.SoundManager.PlaySound("reelstop", false);
                            }
                            else
                            {
                                this.manager.SoundManager.PlaySound("reelstop" + this.lineIndex.ToString(), false);
                            }
                        }
                    }
                    // Hands over to the settle sequence on the next Update.
                    this.state = 0;
                }
                else
                {
                    // Example: Height 100 and SlotCount 16 give SpinPosition 1000, stopValue 300
                    // and distance 700. At speed 60 distance reaches -20 after 12 updates, and the
                    // 13th snaps.
                    this.distance -= this.speed;
                    this.virtualReel.SpinPosition -= this.speed;
                    // For example, SlotCount 16, RowCount 3, Height 100 and SpinPosition -30 wrap
                    // to 1270.
                    if (this.virtualReel.SpinPosition < 0)
                    {
                        // Wraps a negative position back to the top of the strip, leaving out the
                        // last RowCount symbols so that a whole window of symbols is always
                        // available below the wrap point.
                        this.virtualReel.SpinPosition = (this.virtualReel.SlotCount - ReelInfo.RowCount) * ReelInfo.Height - Math.Abs(this.virtualReel.SpinPosition);
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.showbonusreel)
            {
                // The overlay's alpha follows the fade animation, and it is drawn one pixel
                // higher, matching the clip rectangle below.
                spriteBatch.Draw(this.textureBonusReel, this.Position - new Vector2(0,1), this.FadeColor * animationbonusreel.Position);
            }

            Rectangle rect = new Rectangle((int)Position.X, (int)Position.Y-1, ReelInfo.Width, ReelInfo.Height * ReelInfo.RowCount);

            // While travelling or settling, the strip is drawn clipped to the RowCount-row window
            // and blurred only during travel.
            if ((this.spinningFlag || this.stopFlag) && !this.breakFlag)
            {
                this.virtualReel.Draw(spriteBatch, rect, this.blur, this.FadeColor, this.speed, this.spinEnd);
            }
            else
            {
                Boolean animationenabled = false;
                for (int i = 0; i < ReelInfo.RowCount; i++)
                {
                    if (this.animated[i])
                    {
                        animationenabled = true;
                        break;
                    }
                }

                // && binds tighter than ||, so the static stops are drawn when no row is animated,
                // or when the reel sits exactly at stopValue. Otherwise the unblurred strip is
                // drawn.
                if (!animationenabled || this.virtualReel.SpinPosition == this.stopValue && !this.breakFlag)
                {
                    Vector2 pos = this.Position;
                    for (int i = 0; i < ReelInfo.RowCount; i++)
                    {
                        // Animated rows and bonus symbols are not drawn in this pass, but pos
                        // still advances so the remaining rows stay aligned.
                        if (!this.animated[i] && !SlotInfo.IsBonus((SlotSymbol)this.stops[i]))
                        {
                            Texture2D texture = this.slotMachine.sheetSymbols;
                            // The sheet stacks each symbol id's image at id * Height. For example,
                            // id 3 with Height 100 clips from y 300.
                            Rectangle clipper = new Rectangle(0, this.stops[i] * ReelInfo.Height, ReelInfo.Width, ReelInfo.Height);
                            spriteBatch.Draw(texture, pos, clipper, this.FadeColor);
                            if (!this.light[i])
                            {
                                // Passes false because this runs inside the batch that is already
                                // open for Draw.
                                this.DrawLight(spriteBatch, i, false);
                            }
                        }
                        pos.Y += ReelInfo.Height;
                    }
                }
                else
                {
                    this.virtualReel.Draw(spriteBatch, rect, false, this.FadeColor, this.speed, this.spinEnd);
                }
            }
            base.Draw(spriteBatch);
        }

        public void DrawReelRun(SpriteBatch spriteBatch)
        {
            if (this.animationReelrun.Enabled)
            {
                // Opens its own additive batch, so callers must invoke this outside another
                // SpriteBatch Begin/End pair.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    // The target rectangle is three rows high whatever RowCount is.
                    this.animationReelrun.Draw(spriteBatch, new Rectangle((int)this.Position.X, (int)this.Position.Y, ReelInfo.Width, ReelInfo.Height * 3), this.FadeColor, false);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        public override void Initialize()
        {
            // Builds the starting strip and stops, so the parent's PARSheet must be ready by now.
            this.GenerateSlots();
        }

        public void CopyTo(SlotMatrix matrix)
        {
            for (int i = 0; i < ReelInfo.RowCount; i++)
            {
                matrix.SetValues(this.lineIndex, i, (SlotSymbol)this.stops[i]);
            }

            // Also records reelIndex so that CopyFrom can restore it.
            matrix.ReelIndex[this.lineIndex] = this.reelIndex;
        }

        public void CopyFrom(SlotMatrix matrix)
        {
            for (int i = 0; i < ReelInfo.RowCount; i++)
            {
                stops[i] = (int)matrix.GetValues(this.lineIndex, i);
            }

            int[] virtualSlots = new int[this.virtualReel.SlotCount];
            // The index GenerateStripe leaves in reelIndex is replaced right after by the one
            // stored in the matrix.
            this.slotMachine.PARSheet.GenerateStripe(virtualSlots, this.LineIndex, ReelInfo.RowCount, ref reelIndex);

            reelIndex = matrix.ReelIndex[lineIndex];

            // Loops over the bounds of slots, so slots must be no longer than the new strip.
            for (int i = slots.GetLowerBound(0); i <= slots.GetUpperBound(0); i++)
            {
                slots[i] = virtualSlots[i];
            }

            // Writes the RowCount visible stops into the slots just before the last one, so the
            // stops are in view at the starting SpinPosition set below.
            int k = ReelInfo.RowCount + 1;
            int j = 0;
            while (k >= 2)
            {
                // With RowCount 3 and SlotCount 12 this writes rows 0, 1 and 2 into indices 8, 9
                // and 10.
                slots[this.virtualReel.SlotCount - k] = this.stops[j];
                k--;
                j++;
            }

            virtualReel.SetSlots(slots);
            // No spin state is set, so the reel stays static at this position.
            virtualReel.SpinPosition = ReelInfo.Height * (this.virtualReel.SlotCount - ReelInfo.RowCount);
        }

        public override void AddedToManager()
        {
            base.AddedToManager();
        }

        public override void RemovedFromManager()
        {
            base.RemovedFromManager();
        }

        public void SwitchLight(int index, bool value)
        {
            this.light[index] = value;
        }

        public void DrawLight(SpriteBatch batch, int slot, bool batchDraw)
        {
            // When batchDraw is true, the draw is wrapped in its own Begin/End for callers without
            // an open batch. The blank texture tinted black at 60% dims one row cell.
            if (batchDraw)
                batch.Begin();
            try
            {
                Rectangle rect = new Rectangle((int)this.Position.X, (int)this.Position.Y + slot * ReelInfo.Height, ReelInfo.Width, ReelInfo.Height);
                batch.Draw(this.textureLight, rect, Color.Black * 0.6f);
            }
            finally
            {
                if (batchDraw)
                    batch.End();
            }
        }

        protected void GenerateSlots()
        {
            this.slotMachine.PARSheet.GenerateStripe(this.slots, this.LineIndex, ReelInfo.RowCount, ref this.reelIndex);

            // With RowCount 3 this reads indices SlotCount-5, -4 and -3 as rows 0 to 2, the same
            // slots Spin later fills with the previous stops.
            int j = ReelInfo.RowCount + 2;
            for (int i = this.stops.GetLowerBound(0); i <= this.stops.GetUpperBound(0); i++)
            {
                this.stops[i] = this.slots[this.virtualReel.SlotCount - j];
                j--;
            }
            virtualReel.SetSlots(this.slots);
        }

        public void Restore(SlotMatrix matrix)
        {
            // Edits the reel's current strip array and sets it again. Unlike CopyFrom, it leaves
            // SpinPosition and reelIndex as they are, and it handles exactly three rows.
            int[] slots = virtualReel.GetSlots;
            slots[virtualReel.SlotCount - 5] = (int)matrix.GetValues(this.lineIndex, 0);
            slots[virtualReel.SlotCount - 4] = (int)matrix.GetValues(this.lineIndex, 1);
            slots[virtualReel.SlotCount - 3] = (int)matrix.GetValues(this.lineIndex, 2);
            slots[virtualReel.SlotCount - 2] = (int)matrix.GetValues(this.lineIndex, 0);
            virtualReel.SetSlots(slots);

            this.stops[0] = (int)matrix.GetValues(this.lineIndex, 0);
            this.stops[1] = (int)matrix.GetValues(this.lineIndex, 1);
            this.stops[2] = (int)matrix.GetValues(this.lineIndex, 2);
        }

        public void SetAnimation(int index,bool value)
        {
            this.animated[index] = value;
        }

        public void Spin(SlotMatrix matrix,int order )
        {
            // With RowCount 3, order 0 gives 16 slots and order 2 gives 24. A longer strip takes
            // longer to travel at the same speed, so higher orders stop later.
            this.virtualReel.Init(4 * ReelInfo.RowCount + order * (ReelInfo.RowCount + 1)+4);
            this.slots = new int[this.virtualReel.SlotCount];

            // The old stops are saved before being overwritten, so the strip can begin on them.
            int[] previousStops = new int[ReelInfo.RowCount];
            for (int i = 0; i < ReelInfo.RowCount; i++)
            {
                previousStops[i] = this.stops[i];
            }

            for (int i = 0; i < ReelInfo.RowCount; i++)
            {
                this.stops[i] = (int)matrix.GetValues(this.LineIndex, i);
            }

            int[] virtualSlots = new int[this.virtualReel.SlotCount];
            // The stored index minus one is passed by ref, and GenerateStripe may change it.
            this.reelIndex = slotMachine.StopValues.ReelIndex[this.lineIndex] - 1;
            this.slotMachine.PARSheet.GenerateStripe(virtualSlots, this.LineIndex, ReelInfo.RowCount, ref this.reelIndex);
            for (int i = slots.GetLowerBound(0); i <= slots.GetUpperBound(0); i++)
            {
                slots[i] = virtualSlots[i];
            }

            // The drawn outcome is placed at strip index 4, which stopValue (RowCount * Height)
            // brings into view; this assumes three visible rows.
            this.slots[4] = this.stops[0];
            this.slots[5] = this.stops[1];
            this.slots[6] = this.stops[2];
            this.slots[this.virtualReel.SlotCount - 5] = previousStops[0];
            this.slots[this.virtualReel.SlotCount - 4] = previousStops[1];
            this.slots[this.virtualReel.SlotCount - 3] = previousStops[2];

            this.spinningFlag = true;
            this.stopFlag = false;
            virtualReel.SetSlots(this.slots);
            // Starts RowCount + 3 symbols from the end, so the old symbols copied above are the
            // ones visible at the start.
            this.virtualReel.SpinPosition = ReelInfo.Height * (this.virtualReel.SlotCount - (ReelInfo.RowCount + 3));
            this.stopValue = ReelInfo.RowCount * ReelInfo.Height;
            // This equals Height * (SlotCount - (RowCount + 3)) - RowCount * Height. For example,
            // Height 100 and SlotCount 16 give 1000 - 300 = 700.
            this.distance = this.virtualReel.SpinPosition - this.stopValue;
            this.speed = 60;
            this.stopEventTriggered = false;
            this.stopped = false;
            this.blur = true;
            this.state = -1;
            this.spinEnd = false;

            // The reel-run animation is played only in feature spins.
            if (this.slotMachine.Feature)
            {
                this.animationReelrun.Enabled = true;
            }
        }

        public void Stop()
        {
            // Acts only during travel and does nothing once the settle sequence has begun. Setting
            // distance to 0 makes the next Update snap.
            if (this.spinningFlag)
            {
                this.virtualReel.SpinPosition = this.stopValue;
                this.distance = 0;
                manager.SoundManager.StopMusic("teaser2");
                // With fewer than two scatters, this reel's overlay fades out. Reels past index 1
                // also fade the overlays of reels 0 and 1.
                if (this.slotMachine.StopValues.ScatterCount < 2)
                {
                    this.SetBonusReel(false);
                }

                if (this.lineIndex > 1 && this.slotMachine.StopValues.ScatterCount < 2)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        this.slotMachine.SlotLines[i].SetBonusReel(false);
                    }
                }
            }
        }

        protected bool PlayBonusReelrun()
        {
            // Returns true only when reel 0 or reel 1 starts a teaser outside a feature. Update
            // then skips the ordinary stop sound.
            if (!this.slotMachine.Feature)
            {
                int scatterCount = slotMachine.StopValues.ScatterCount; 
                // For example, ScatterCount 1 turns on the overlay of reel 0 only, and
                // ScatterCount 2 turns on reel 1's as well.
                if (this.LineIndex == 0 && scatterCount > 0)
                {
                    this.SetBonusReel(true);
                }
                else if (this.LineIndex == 1 && scatterCount > 1)
                {
                    this.SetBonusReel(true);
                }

                if (this.LineIndex == 0)
                {
                    if (scatterCount > 0)
                    {
                        // Reel 0 with at least one scatter hands sound over to the teaser. teaser2
                        // starts only if neither this reel nor the machine has stopped.
                        this.slotMachine.StopReelRunSound(true);
                        if (!this.stopped && !this.slotMachine.Stopped)
                        {
                            this.manager.SoundManager.PlayMusic("teaser2",false);
                        }

                        return true;
                    }
                }
                else if (this.LineIndex == 1)
                {
                    if (scatterCount > 1)
                    {
                        this.manager.SoundManager.PlayMusic("teaser1",false);
                        this.SetBonusReel(true);
                        return true;
                    }
                    else
                    {
                        // If reel 1 stops with fewer than two scatters, the overlays on reels 0 to
                        // SlotMatrix.Reels - 1 fade out.
                        for (int i = 0; i < SlotMatrix.Reels; i++)
                        {
                            this.slotMachine.SlotLines[i].SetBonusReel(false);
                        }
                    }
                }
            }
            else if (this.LineIndex > 1 && !this.IsLocked && this.LineIndex <= this.slotMachine.StopValues.ScatterCount-1)
            {
                this.SetBonusReel(true);
                this.manager.SoundManager.PlayMusic("teaser1", false);
            }

            return false;
        }
    }
}
