/*
 * Runs one round of a reel slot game and its win presentation. Start draws stop values from the
 * PAR sheet, scores them with the pay lines, adds up the win and moves slotState to Starting. Each
 * Update then moves the round through Starting, Spinning, Finished and Animation. The winLines
 * events bring it back to Ready. Win animation content loads on a thread-pool thread, and Update
 * watches the volatile loading flags to know when that thread is done. In feature mode the locked
 * reels are carried into the draw, the win adds up across spins, and some timings and sounds
 * change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Widgets;
using RENNONEX.Core;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Objects;
using Fruitizer.Logic;
using Fruitizer.Core;
using Fruitizer.Core.Particles;
using Fruitizer.Objects;
using Fruitizer.Core.Data.Games;


namespace Fruitizer.Reels
{
    public class Slotmachine : Widget
    {
        #region Fields

        // backgrounds

        private Texture2D gameBoard;
        /// <summary>
        /// Loaded only through LoadFeatureContent and hidden until ShowFeatureGameboard fades it
        /// in; Draw paints it in the same batch as gameBoard, on top of it.
        /// </summary>
        private TextureWidget gameBoardFeature;

        // spritesheet for the symbols
        internal Texture2D sheetSymbols;
        /// <summary>
        /// Both symbol sheets are loaded in LoadContent and set to null in UnLoadContent; they are
        /// internal, so other types in the assembly can read them.
        /// </summary>
        internal Texture2D sheetSymbolsBlur;

        // Slots

        private List<SlotLine> slotLines;

        // resulting values
        private SlotMatrix stopValues;
        /// <summary>
        /// In base mode, Start copies the previous stopValues here before it draws new ones.
        /// </summary>
        private SlotMatrix oldStopValues;

        // winning paylines and values
        private PayLines payLines;

        /// <summary>
        /// Sized Reels by Rows; payLines.ToSlotMap refills it at every Start.
        /// </summary>
        private int[,] animationMap;

        /// <summary>
        /// Start acts only in Ready. Update walks the round through Starting, Spinning, Finished
        /// and Animation, and DoOnWinLinesAnimationFinished returns it to Ready.
        /// </summary>
        private SlotMachineState slotState;

        private WinLines winLines;

        private WinLinePoints winLinePoints;
        private WinLineInfo winLineInfo;

        /// <summary>
        /// Copied from payLines.WinAlert when the finished_wait timer passes. It decides whether
        /// particles start in winLines_OnPlayWin and whether Animation waits on animation_wait.
        /// </summary>
        private bool winalert;

        /// <summary>
        /// Initialize sizes it to the reel and row counts; Start draws every result from it.
        /// </summary>
        private PARS parSheet = new PARS();

        private AnimationPlayer aniPlayer;

        private SlotAnimations slotAnimations;
        private SlotAnimationsOverlay slotAnimationsOverlay;

        /// <summary>
        /// Makes Update start the win line animation only once per round; Start and Rewin clear it.
        /// </summary>
        private volatile bool animationStarted;

        /// <summary>
        /// Set by Stop, so a second Stop during the same spin does nothing; Start clears it.
        /// </summary>
        private bool stopped;
        private bool feature;

        /// <summary>
        /// Volatile because ThreadLoadContent writes these flags on a thread-pool thread while
        /// Update reads them. While animationLoading is true, Update holds the machine in Spinning
        /// and skips the animation widgets.
        /// </summary>
        private volatile bool animationLoading;
        /// <summary>
        /// Marks that loading was requested for this round, even when there was no win, so the next
        /// Update can go on to Finished; it is cleared when Finished is entered.
        /// </summary>
        private volatile bool animationLoadingStarted;
        /// <summary>
        /// Lets UnloadWinAnimations know the worker thread has loaded the shared win animation
        /// content.
        /// </summary>
        private volatile bool animationLoaded;
        private bool winLineAnimation;

        private Texture2D textureBlank;

        /// <summary>
        /// Start sets this to 3. After every reel stops, Update spends one frame per count before
        /// loading animations: 3, 2, 1, 0, and the load happens on the fourth frame.
        /// </summary>
        private int waitframes;

        /// <summary>
        /// Makes sure the reel-run music is stopped only once per spin, on the first frame all
        /// reels are stopped.
        /// </summary>
        private bool reelrunstopped;

        private string reelrunAsset = "reelrun";

        /// <summary>
        /// Set by StartSlotAnimationByMap; it guards StopSlotAnimation so the teardown happens once
        /// per animation.
        /// </summary>
        private bool animationEnabled;

        /// <summary>
        /// False from Start or Rewin until winLines raises OnPlayWin.
        /// </summary>
        private bool canstop;

        /// <summary>
        /// In base mode Start replaces it with the spin's win; in feature mode Start and Rewin add
        /// to it.
        /// </summary>
        private int totalWin;

        /// <summary>
        /// Taken from stopValues at each Start and cleared when Feature is switched off. It adds
        /// spin delay after the first reel and widens the animation map when above two.
        /// </summary>
        private int scatterCount;

        /// <summary>
        /// Passed to winLines.AbortAnimation.
        /// </summary>
        public bool AutoStart;

        /// <summary>
        /// Lowered by one on each feature-mode Start from Ready.
        /// </summary>
        public int FeatureCount;

        #endregion

        // Particle effects

        CoinParticles coins;
        GlowParticles glows;
        ParticleFireWorks fireworks;

        #region Events

        /// <summary>
        /// Raised with the same WinLineEventArgs that winLines passes to DoOnWinLineAnimation.
        /// </summary>
        public event EventHandler<WinLineEventArgs> OnLineWin;
        /// <summary>
        /// Raised from DoOnWinLinesAnimationFinished, both after the win line animation and
        /// straight away for rounds without a win.
        /// </summary>
        public event EventHandler OnFinished;
        public event EventHandler OnWin;
        public event EventHandler OnStartWinning;
        /// <summary>
        /// Raised when winLines reports that its animation loop starts.
        /// </summary>
        public event EventHandler AfterWin;
        public event EventHandler OnWinAlert;
        /// <summary>
        /// Raised at the end of the StopSlotAnimation teardown.
        /// </summary>
        public event EventHandler OnStopAnimation;
        /// <summary>
        /// Raised by Update after entering Animation; StartWinning does not raise it.
        /// </summary>
        public event EventHandler OnAnimation;

        /// <summary>
        /// Particles run only in win alert rounds; canstop is set in both cases, and it is what the
        /// CanStop property reports.
        /// </summary>
        private void winLines_OnPlayWin(object sender, EventArgs e)
        {
            if (winalert)
            {
                coins.Start();
                glows.Start();
                fireworks.StartWin();
            }

            canstop = true;            
        }


        #endregion

        #region Properties

        public List<SlotLine> SlotLines
        {
            get { return slotLines; }
        }

        /// <summary>
        /// Showing the info first tears down the slot and win line animations, then loads its
        /// content from the "winlineinfo" manager and fades it in over 100 ms. Hiding only fades it
        /// out. Setting the current value does nothing, so Start can hide it every time at little
        /// cost.
        /// </summary>
        public bool WinLineInfoVisible
        {
            get
            {
                return winLineInfo.Visible;
            }
            set
            {
                if (winLineInfo.Visible != value)
                {
                    if (value)
                    {
                        StopSlotAnimation();

                        winLineInfo.ManualLoadContent(manager.ContentByName("winlineinfo"));
                        winLines.StopAnimation();

                        winLineInfo.FadeInTransition(TimeSpan.FromMilliseconds(100));
                    }
                    else
                        winLineInfo.FadeOutTransition(TimeSpan.FromMilliseconds(100));
                }
            }
        }

        public PayLines PayLines
        {
            get { return payLines; }
        }

        public WinLinePoints WinLinePoints
        {
            get { return winLinePoints; }
        }

        public Player Player { get; set; }

        public bool Stopped
        {
            get { return stopped; }
        }

        public SlotMachineState SlotState
        {
            get { return slotState; }
        }

        public SlotAnimations SlotAnimations
        {
            get { return slotAnimations; }
        }

        public AnimationPlayer AnimationPlayer
        {
            get { return aniPlayer; }
        }

        public SlotMatrix StopValues
        {
            get { return stopValues; }
        }

        public PARS PARSheet
        {
            get { return parSheet; }
        }

        public bool WinlineAnimation
        {
            get { return winLineAnimation; }
        }

        public bool CanStop
        {
            get { return canstop; }
        }

        public int TotalWin
        {
            get { return totalWin; }
        }

        public bool Feature
        {
            get { return feature; }
            // Switching feature mode off also clears scatterCount.
            set
            {
                feature = value;

                if (!value)
                    scatterCount = 0;
            }
        }

        public CoinParticles Coins
        {
            get { return coins; }
        }

        public GlowParticles Glows
        {
            get { return glows; }
        }

        public ParticleFireWorks Fireworks
        {
            get { return fireworks; }
        }

        public int ScatterCount
        {
            get { return scatterCount; }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// The order of construction matters. InitLines fills slotLines before SlotAnimations
        /// receives that list, and payLines and slotAnimations exist before WinLines takes them.
        /// </summary>
        public Slotmachine(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            slotLines = new List<SlotLine>();
            InitLines();

            stopValues = new SlotMatrix();
            oldStopValues = new SlotMatrix();

            payLines = new PayLines();

            // Indexed [reel, row], matching the loops that read animation maps elsewhere in this
            // class.
            animationMap = new int[SlotMatrix.Reels, SlotMatrix.Rows];

            aniPlayer = new AnimationPlayer(manager, this);
            aniPlayer.Visible = true;

            slotAnimations = new SlotAnimations(manager, this, aniPlayer, slotLines, this);
            slotAnimations.Visible = true;

            slotAnimationsOverlay = new SlotAnimationsOverlay(manager, this, slotAnimations);
            slotAnimationsOverlay.Visible = true;

            winLines = new WinLines(manager, this, payLines, slotAnimations, this);
            winLines.Visible = false;
            // These four winLines handlers drive the end of each round: line wins, the return to
            // Ready, AfterWin and enabling CanStop.
            winLines.OnWinLineAnimation += new EventHandler<WinLineEventArgs>(DoOnWinLineAnimation);
            winLines.OnAnimationFinished += new EventHandler(DoOnWinLinesAnimationFinished);
            winLines.OnAnimationStartLoop += new EventHandler(DoOnWinLinesAnimationLoopStart);
            winLines.OnPlayWin += new EventHandler(winLines_OnPlayWin);

            winLineInfo = new WinLineInfo(manager, this);
            winLineInfo.Visible = false;

            winLinePoints = new WinLinePoints(manager, this);
            winLinePoints.Visible = false;

            gameBoardFeature = new TextureWidget(manager, this);
            gameBoardFeature.TextureName = "Games/Fruitizer/Backgrounds/backgroundfeature";
            gameBoardFeature.ManualLoading = true;
            gameBoardFeature.Visible = false;
            gameBoardFeature.BatchDraw = false;

            // the particle effects 

            coins = new CoinParticles(manager, this);
            // Particles stay hidden here; their content is loaded only for win alert rounds in
            // ThreadLoadContent.
            coins.Visible = false;

            glows = new GlowParticles(manager, this);
            glows.Visible = false;

            fireworks = new ParticleFireWorks(manager, this);
        }

        #endregion

        #region Overridden Methods
        
        public override void Initialize()
        {
            PARSheet.Initialize(SlotMatrix.Reels, SlotMatrix.Rows);

            // These are default lengths; Update restarts finished_wait with 320 to 520 ms and
            // animation_wait with 4065 ms.
            manager.Timer.AddTimer("finished_wait", TimeSpan.FromMilliseconds(320));
            manager.Timer.AddTimer("animation_wait", TimeSpan.FromSeconds(2));
            manager.Timer.AddTimer("animation_delay", TimeSpan.FromMilliseconds(500));

            foreach (SlotLine line in slotLines)
                line.Initialize();

            base.Initialize();
        }

        public override void LoadContent(ContentManager content)
        {
            sheetSymbols = content.Load<Texture2D>("Games/Fruitizer/Symbols/symbols");
            sheetSymbolsBlur = content.Load<Texture2D>("Games/Fruitizer/Symbols/symbols_blur");       

            foreach (SlotLine line in slotLines)
                line.LoadContent(content);

            // Loads the animation player's content along with the rest of the static content.
            aniPlayer.LoadAll();

            textureBlank = content.Load<Texture2D>("Core/Textures/blank");

            gameBoard = content.Load<Texture2D>("Games/Fruitizer/Backgrounds/background");

            winLinePoints.LoadContent(content);

            base.LoadContent(content);
        }
        
        /// <summary>
        /// References are dropped here and the child widgets unload their own content;
        /// base.UnLoadContent is not called.
        /// </summary>
        public override void UnLoadContent()
        {
            gameBoard = null;
            textureBlank = null;

            sheetSymbols = null;
            sheetSymbolsBlur = null;

            foreach (SlotLine line in slotLines)
                line.UnLoadContent();

            slotAnimations.UnLoadContent();
            aniPlayer.UnLoadContent();

            winLinePoints.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            gameBoardFeature.Update(gameTime);

            foreach (SlotLine line in slotLines)
                line.Update(gameTime);

            // While the worker thread is filling these widgets in ThreadLoadContent, they get no
            // updates.
            if (!animationLoading)
            {
                aniPlayer.Update(gameTime);
                winLines.Update(gameTime);
                winLineInfo.Update(gameTime);
                winLinePoints.Update(gameTime);
            }

            if (slotState == SlotMachineState.Starting)
            {
                // StartSlotsSpinning sets Spinning, so the spinning check below already runs in
                // this same frame.
                StartSlotsSpinning();
            }

            if (slotState == SlotMachineState.Spinning)
            {
                bool stillspinning = false;

                // A single reel that has not stopped keeps the machine in Spinning.
                foreach (SlotLine line in slotLines)
                    if (!line.Stopped)
                    {
                        stillspinning = true;
                        break;
                    }

                if (!stillspinning)
                {
                    if (!reelrunstopped)
                    {
                        StopReelRunSound(false);
                        reelrunstopped = true;
                    }

                    // The early returns below also skip base.Update for those frames.
                    if (!animationLoadingStarted)
                    {
                        if (waitframes > 0)
                        {
                            waitframes--;
                            return;
                        }
                        else
                        {
                            LoadSlotAnimations();
                            return;
                        }
                    }
                    else
                    {
                        // Waits for the worker thread; base.Update is skipped until it clears
                        // animationLoading.
                        if (animationLoading)
                            return;

                        slotState = SlotMachineState.Finished;

                        animationLoadingStarted = false;

                        // finished_wait length: a win in feature mode waits 320 ms, a win in base
                        // mode 420 ms, no win in feature mode 520 ms, and no win in base mode 320
                        // ms.
                        if (payLines.WinCount > 0)
                        {
                            if (Feature)
                                manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320));
                            else
                                manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(420));
                        }
                        else
                        {
                            if (Feature)
                                manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(520));
                            else
                                manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320));
                        }
                    }
                }
            }

            if (slotState == SlotMachineState.Finished)
            {
                // Nothing happens in Finished until the finished_wait timer check passes.
                if (manager.Timer.CheckTimerState("finished_wait"))
                {
                    // With a win, OnWin fires, the winning cells are lit and animated, and the
                    // machine enters Animation. A win alert adds its sound, a 4065 ms
                    // animation_wait and OnWinAlert.
                    if (payLines.WinCount != 0)
                    {
                        DoWin();
                        StartSlotAnimationByMap();

                        slotState = SlotMachineState.Animation;

                        winalert = payLines.WinAlert;

                        if (winalert)
                        {
                            manager.SoundManager.PlaySound("winalert", false);

                            manager.Timer.StartTimer("animation_wait", TimeSpan.FromMilliseconds(4065));

                            DoWinAlert();
                        }

                        if (OnAnimation != null)
                            OnAnimation(this, EventArgs.Empty);

                    }
                    else
                    {
                        // Without a win the round ends here: OnFinished fires and the state
                        // returns to Ready.
                        DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
                    }
                }
            }

            if (slotState == SlotMachineState.Animation)
            {
                // Without a win alert the win lines start on the first Animation frame; with one
                // they wait for animation_wait. animationStarted keeps it to once per round.
                if (!winalert || manager.Timer.CheckTimerState("animation_wait")) 
                {
                    if (!animationStarted)
                    {
                        winLines.PlayAnimation();
                        winLines.PlayWinLineSound();

                        animationStarted = true;

                        DoOnStartWinning();
                    }
                }  
            }

            base.Update(gameTime);
        }
        
        /// <summary>
        /// Later draws cover earlier ones: board, reels, reel run, slot animations, win lines,
        /// info, overlay, then points. The try/finally blocks make sure each batch is ended even if
        /// a draw throws.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(gameBoard, Vector2.Zero, FadeColor);

                if (gameBoardFeature.Visible)
                    gameBoardFeature.Draw(spriteBatch);

            }
            finally
            {
                spriteBatch.End();
            }

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                foreach (SlotLine line in slotLines)
                {
                    line.Draw(spriteBatch);
                }
            }
            finally
            {
                spriteBatch.End();
            }

            foreach (SlotLine line in slotLines)
                line.DrawReelRun(spriteBatch);

            slotAnimations.Draw(spriteBatch);

            if (winLines.Visible)
                winLines.Draw(spriteBatch);

            if (winLineInfo.Visible)
                winLineInfo.Draw(spriteBatch);

            slotAnimations.DrawOverlay(spriteBatch);

            if (winLinePoints.Visible)
                winLinePoints.Draw(spriteBatch);
        }

        #endregion
                
        #region InputHandler

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            base.HandleInput(touchState, gestures);
        }

        #endregion

        #region Transition
        
        public override void FadeInTransition(TimeSpan time)
        {
            foreach (SlotLine line in slotLines)
                line.FadeInTransition(time);

            winLinePoints.FadeInTransition(time);
            
            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            foreach (SlotLine line in slotLines)
                line.FadeOutTransition(time);

            winLineInfo.FadeOutTransition(time);
            winLinePoints.FadeOutTransition(time);

            base.FadeOutTransition(time);
        }
        #endregion
        
        #region Initialization

        protected override void DoInitWidget()
        {
            base.DoInitWidget();
        }

        /// <summary>
        /// Reel i sits at X = 69 + i * (ReelInfo.Width + 8), Y = 46, plus ReelOffset. For example,
        /// reel 2 is at 69 + 2 * (Width + 8).
        /// </summary>
        protected void InitLines()
        {
            // sets default line positioning
            int y = 46;
            // Starting column; the documented formula above gives each reel's X from this.
            int x = 69;

            for (int i = 0; i < SlotMatrix.Reels; i++)
            {
                SlotLine l = new SlotLine(manager, this, i);
                l.Position = new Vector2(x, y) + ReelInfo.ReelOffset;
                l.Visible = false;
                // Each reel starts hidden, and its OnStop goes to DoOnSlotStop.
                l.OnStop += new EventHandler(DoOnSlotStop);
                slotLines.Add(l);

                x += ReelInfo.Width + 8;
            }
        }

        /// <summary>
        /// Acts only after ThreadLoadContent has finished. The line and slot animations are stopped
        /// before "winanimation" is unloaded, because the particles were loaded from that content.
        /// </summary>
        protected void UnloadWinAnimations()
        {
            if(animationLoaded)
            {
                winLines.StopAnimation();
                StopSlotAnimation();

                manager.ContentByName("winanimation").Unload();
            }
        }

        #endregion

        #region Slot Handler
        
        /// <summary>
        /// The steps before the Ready check run on every call: CanStop is cleared and the win line
        /// info is hidden even when no spin starts.
        /// </summary>
        public void Start()
        {
            canstop = false;

            WinLineInfoVisible = false;

            if (slotState == SlotMachineState.Ready)
            {
                if (!feature)
                {
                    totalWin = 0;
                }
                else
                {
                    // In feature mode, each reel's lock flag is copied into stopValues before
                    // Generate runs.
                    FeatureCount--;

                    foreach (SlotLine line in slotLines)
                    {
                        stopValues.setIsLocked(line.LineIndex, line.IsLocked);
                    }
                }

                // Sets the Einsatz for payline calculation
                payLines.Einsatz = Player.Logic.Einsatz;

                // Sets the number of frames Update waits after the reels stop; see waitframes.
                waitframes = 3;

                // Save old values
                if (!feature)
                    stopValues.CopyTo(oldStopValues);

                // bei RTP Korrektur nur im Basismodus prüfen
                if (!feature && !PlayerAccount.CheckRTP)
                {
                    // Generate is repeated as long as payLines.CheckWin reports true for the drawn
                    // matrix. In feature mode, or when PlayerAccount.CheckRTP is set, one draw is
                    // used as it is.
                    do
                    {
                        stopValues.Generate(PARSheet, feature);
                    } while (payLines.CheckWin(stopValues));
                }
                else
                {
                    stopValues.Generate(PARSheet, feature);
                }

                scatterCount = stopValues.ScatterCount;

                // calculate how many wins
                payLines.Einsatz = Player.Logic.Einsatz;

                // Example of the total: in feature mode a previous total of 50 and a spin paying
                // 20 give 70; in base mode the total becomes 20.
                payLines.CalculateWinning(stopValues);

                if (feature)
                    totalWin += payLines.CalcTotalWin();
                else
                    totalWin = payLines.CalcTotalWin();

                // change paylines map to animation map for easier lighting
                payLines.ToSlotMap(ref animationMap, feature);

                // go to starting state
                slotState = SlotMachineState.Starting;

                // reset animation flags
                animationStarted = false;

                stopped = false;
                reelrunstopped = false;

                if (feature)
                {
                    manager.SoundManager.PlaySound("woosh", false, 3);
                }
            }
        }

        /// <summary>
        /// Works only while Spinning and only once per spin: it stops every reel, stops the
        /// reel-run music and plays the reel stop sound.
        /// </summary>
        public void Stop()
        {
            if (slotState == SlotMachineState.Spinning)
            {
                if (!stopped)
                {
                    foreach (SlotLine line in slotLines)
                        line.Stop();
                                       
                    stopped = true;

                    StopReelRunSound(true);

                    manager.SoundManager.PlaySound("reelstop", false);
                }
            }
        }

        /// <summary>
        /// Reels start one after another. Delay starts at 1 and grows by 2 per reel, and by 6 more
        /// after the first reel in base mode when a scatter was drawn. Example with a scatter: reel
        /// 0 gets 1, reel 1 gets 9, reel 2 gets 11.
        /// </summary>
        protected void StartSlotsSpinning()
        {
            // add a delay for each slot to start
            int delay = 1;

            for (int i = 0; i < SlotLines.Count; i++)
            {
                // A locked feature reel does not spin, but it still adds 2 to the delay so the
                // reels after it keep their spacing.
                if (feature && SlotLines[i].IsLocked)
                {
                    delay += 2;
                    continue;
                }

                SlotLines[i].Spin(stopValues, delay);

                if (i < SlotLines.Count - 1)
                    delay += 2;

                if (!Feature && i == 0 && scatterCount >= 1)
                    delay += 6;
            }

            slotState = SlotMachineState.Spinning;

            PlaySoundReelRun();
        }

        /// <summary>
        /// animationLoadingStarted is set even without a win, so Update moves on to Finished on its
        /// next frame.
        /// </summary>
        public void LoadSlotAnimations()
        {
            animationLoadingStarted = true;

            if (payLines.WinCount > 0)
            {
                // The flags are set before the work item is queued. Otherwise the worker could
                // finish and clear animationLoading before this thread sets it, and Update would
                // wait forever.
                animationLoaded = false;
                animationLoading = true;

                manager.InGameLoading = true;

                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadLoadContent));

                // The feature song fades out over 200 ms here; DoOnWinLinesAnimationFinished fades
                // it back in.
                if (Feature)
                    manager.SoundManager.FadeOutSong(false, true, 0.0f, TimeSpan.FromMilliseconds(200));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread.
        /// </summary>
        protected void ThreadLoadContent(object stateInfo)
        {
            // Particle content is needed only in win alert rounds, because winLines_OnPlayWin
            // starts the particles only then.
            if (payLines.WinAlert)
            {
                coins.ManualLoadContent(manager.ContentByName("winanimation"));
                glows.ManualLoadContent(manager.ContentByName("winanimation"));
                fireworks.ManualLoadContent(manager.ContentByName("winanimation"));
            }

            aniPlayer.AddFromPayLines(payLines, this);
            aniPlayer.StartLoading();
            winLines.StartLoading();

            // animationLoaded is written before animationLoading is cleared, so when Update sees
            // loading end, loaded is already true.
            animationLoaded = true;
            animationLoading = false;

            manager.InGameLoading = false;
        }

        public void StartSlotAnimationByMap()
        {
            int[,] ani = new int[SlotMatrix.Reels, SlotMatrix.Rows];

            // The map uses the wider setting when more than two scatters were drawn or in feature
            // mode; for example, a scatterCount of 3 is enough.
            payLines.ToAnimationMap(ref ani, scatterCount > 2 || feature);

            for (int c = ani.GetLowerBound(0); c <= ani.GetUpperBound(0); c++)
            {
                for (int r = ani.GetLowerBound(1); r <= ani.GetUpperBound(1); r++)
                {
                    if (ani[c, r] != 0)
                    {
                        // A cell marked in the map whose symbol maps to SlotAnimationType.None is
                        // neither animated nor lit.
                        SlotAnimationType at = AnimationHelper.WinPatternToType(stopValues.GetValues(c, r), false);

                        if (at != SlotAnimationType.None)
                        {
                            // A map value above 1 is passed as the last flag to Animate.
                            slotAnimations.Animate(c, r, at, false, ani[c, r] > 1);

                            // Slot lighten things up ;)
                            slotLines[c].SetAnimation(r, true);
                        }
                    }
                }
            }

            slotAnimations.Enabled = true;
            animationEnabled = true;
        }

        /// <summary>
        /// Lights the cells marked in the pay line map and dims all the others. Unlike
        /// StartSlotAnimationByMap, it widens the map only on the feature field, not on the scatter
        /// count.
        /// </summary>
        public void SwitchLightByMap()
        {
            int[,] ani = new int[SlotMatrix.Reels, SlotMatrix.Rows];

            // creates a map for the animations
            payLines.ToAnimationMap(ref ani, feature);

            for (int c = ani.GetLowerBound(0); c <= ani.GetUpperBound(0); c++)
            {
                for (int r = ani.GetLowerBound(1); r <= ani.GetUpperBound(1); r++)
                {
                    slotLines[c].SwitchLight(r, ani[c, r] != 0);
                }
            }
        }

        /// <summary>
        /// Same as SwitchLightByMap, but for a single pay line. The feature parameter hides the
        /// field of the same name.
        /// </summary>
        public void SwitchLightByLine(PayLine line, bool feature)
        {
            int[,] ani = new int[SlotMatrix.Reels, SlotMatrix.Rows];

            // creates a map for the animations
            line.ToAnimationMap(ref ani, true, feature);

            for (int c = ani.GetLowerBound(0); c <= ani.GetUpperBound(0); c++)
            {
                for (int r = ani.GetLowerBound(1); r <= ani.GetUpperBound(1); r++)
                {
                    slotLines[c].SwitchLight(r, ani[c, r] != 0);
                }
            }
        }

        public void StopWinLineAnimation()
        {
            winLines.StopAnimation();
        }

        /// <summary>
        /// Does what the Finished branch of Update does, but plays no win alert sound and raises
        /// neither OnWinAlert nor OnAnimation.
        /// </summary>
        public void StartWinning()
        {
            if (payLines.WinCount != 0)
            {
                DoWin();
                StartSlotAnimationByMap();

                slotState = SlotMachineState.Animation;
            }
            else
            {
                DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Guarded by animationEnabled, so repeated calls do nothing. Every reel cell is returned
        /// to unanimated and lit. Then the slot animations, animation player content, win line
        /// content and particles are stopped and unloaded.
        /// </summary>
        public void StopSlotAnimation()
        {
            if (animationEnabled)
            {
                foreach (SlotLine line in slotLines)
                {
                    for (int r = 0; r < SlotMatrix.Rows; r++)
                    {
                        line.SetAnimation(r, false);
                        line.SwitchLight(r, true);
                    }
                }

                slotAnimations.Enabled = false;
                slotAnimations.Reset();
                aniPlayer.UnloadAnimations();

                winLines.UnLoadContent();

                coins.Stop();
                glows.Stop();
                fireworks.Stop();

                coins.UnLoadContent();
                glows.UnLoadContent();
                fireworks.UnLoadContent();

                if (OnStopAnimation != null)
                    OnStopAnimation(this, EventArgs.Empty);

                animationEnabled = false;
            }
        }

        public void SwitchLight(bool value)
        {
            foreach (SlotLine line in slotLines)
            {
                for (int r = 0; r < SlotMatrix.Rows; r++)
                {
                    line.SwitchLight(r, value);
                }
            }
        }

        public void StopWinAnimation()
        {
            UnloadWinAnimations();
        }

        /// <summary>
        /// Has no effect while the machine is in Finished.
        /// </summary>
        public void AbortWinAnimation()
        {
            if (slotState != SlotMachineState.Finished)
            {
                winLines.AbortAnimation(AutoStart);
            }
        }

        /// <summary>
        /// Adds the current pay line total to the win again and returns to Spinning. The reels are
        /// already stopped and animationLoadingStarted was cleared on entering Finished, so Update
        /// reloads the animations and passes through Finished once more. Example: a total of 40
        /// with a line total of 40 becomes 80.
        /// </summary>
        public void Rewin()
        {
            canstop = false;

            totalWin += payLines.CalcTotalWin();

            animationStarted = false;
            
            slotState = SlotMachineState.Spinning;
        }

        /// <summary>
        /// Clears the bonus reel mark on every reel and the lock flags in stopValues.
        /// </summary>
        public void ResetLocked()
        {
            foreach (SlotLine line in slotLines)
                line.SetBonusReel(false);
           
            stopValues.ResetLocked();
        }

        /// <summary>
        /// Paired with UnloadFeatureContent, which releases the same feature board and reel
        /// content.
        /// </summary>
        public void LoadFeatureContent(ContentManager content)
        {
            gameBoardFeature.ManualLoadContent(content);
            
            foreach (SlotLine line in slotLines)
                line.LoadFeatureContent(content);
        }

        public void UnloadFeatureContent()
        {
            gameBoardFeature.UnLoadContent();
           
            foreach (SlotLine line in slotLines)
                line.UnloadFeatureContent();
        }

        /// <summary>
        /// The feature board fades in or out over 500 ms.
        /// </summary>
        public void ShowFeatureGameboard(bool value)
        {
            if (value)
                gameBoardFeature.FadeInTransition(TimeSpan.FromMilliseconds(500));
            else
                gameBoardFeature.FadeOutTransition(TimeSpan.FromMilliseconds(500));
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Tests a 4-by-4 box whose corner is one pixel up and left of the point. For example, (10,
        /// 20) gives the box (9, 19, 4, 4), covering x from 9 to 12.
        /// </summary>
        protected bool IntersectWith(Vector2 position, Rectangle bounds)
        {
            Rectangle check = new Rectangle((int)position.X - 1, (int)position.Y - 1, 4, 4);

            return bounds.Intersects(check);
        }


        /// <summary>
        /// Reel-run music plays only in base mode.
        /// </summary>
        protected void PlaySoundReelRun()
        {
            if (!feature)
                manager.SoundManager.PlayMusic(reelrunAsset, false);
        }

        internal void StopReelRunSound(bool force)
        {
            manager.SoundManager.StopMusic(reelrunAsset);
        }

        #endregion

        #region Internal events

        #region WinLines Events

        protected void DoOnWinLineAnimation(object sender, WinLineEventArgs args)
        {
            DoLineWin(args);
        }

        /// <summary>
        /// Handlers run before slotState becomes Ready, so a Start called from inside OnFinished
        /// does not spin.
        /// </summary>
        protected void DoOnWinLinesAnimationFinished(object sender, EventArgs args)
        {
            if (OnFinished != null)
                OnFinished(this, EventArgs.Empty);

            slotState = SlotMachineState.Ready;

            // Fades back in the song that LoadSlotAnimations faded out for feature wins.
            if (Feature)
                manager.SoundManager.ResumeSongFadeIn(TimeSpan.FromMilliseconds(200));
        }

        protected void DoOnWinLinesAnimationLoopStart(object sender, EventArgs args)
        {
            if (AfterWin != null)
                AfterWin(this, EventArgs.Empty);
        }

        #endregion

        protected void DoWin()
        {
            if (OnWin != null)
                OnWin(this, EventArgs.Empty);
        }

        protected void DoOnStartWinning()
        {
            if (OnStartWinning != null)
                OnStartWinning(this, EventArgs.Empty);
        }

        #region Slot Events

        protected void DoOnSlotStop(object sender, EventArgs args)
        {

        }

        #endregion

        protected void DoLineWin(WinLineEventArgs args)
        {
            if (OnLineWin != null)
                OnLineWin(this, args);
        }

        protected void DoWinAlert()
        {
            if (OnWinAlert != null)
                OnWinAlert(this, EventArgs.Empty);
        }
        #endregion
    }

    #region Helper Classes

    /// <summary>
    /// Holds the win line artwork offset for each of the five pay lines.
    /// </summary>
    class LinePositions
    {
        private static Vector2[] lineCoords = new Vector2[5]{
            new Vector2(37, 324),
            new Vector2(37, 138),
            new Vector2(37, 512),
            new Vector2(37, 70),
            new Vector2(37, 136)
        };

        public static Vector2 Position(int line)
        {
            return lineCoords[line - 1] + ReelInfo.ReelOffset;
        }
    }
    
    #endregion
}
