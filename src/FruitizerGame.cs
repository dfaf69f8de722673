/*
 * Sets up a 1280 by 720 window and builds the slot machine around one Player. Each frame it turns
 * key presses, counted only on the frame a key goes down, into start, stop, info and autoplay
 * commands. It then updates the widget manager, the machine and whichever particle effects are
 * visible. The Slotmachine's OnFinished event drives DoOnFinished, which books wins with
 * PlayerAccount and switches the feature on and off, while StartGame books the stakes. Feature
 * content is loaded when the feature starts and unloaded only after the board's fade timer has run
 * out, which Update watches.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RENNONEX.Core;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using RENNONEX.Objects;
using Fruitizer.Core.Data.Games;
using Fruitizer.Reels;

namespace Fruitizer
{
    /// <summary>
    /// The start: creates the widget manager, the player and the Slotmachine, drives them every
    /// frame and plays the host screen's part by keyboard (Space, I, A, Escape). It also runs the
    /// feature: two scatter reels from the left in a base game give FeatureGames free games.
    /// </summary>
    public class FruitizerGame : Game
    {
        public const int FeatureGames = 10;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        private WidgetManager manager;
        private Player player;
        private Slotmachine slotmachine;
        private Widget[] particles;

        // the feature content is unloaded once the feature board has faded out
        private SimpleTimer featureBoardFade = new SimpleTimer();

        private KeyboardState lastKeys;

        public FruitizerGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            Window.Title = "Fruitizer";
        }

        protected override void Initialize()
        {
            manager = new WidgetManager(Services, Path.Combine(AppContext.BaseDirectory, "Content"));
            player = new Player();

            slotmachine = new Slotmachine(manager, null);
            slotmachine.Player = player;
            slotmachine.OnFinished += DoOnFinished;
            slotmachine.Initialize();

            // Keeping the effects in their own array lets Update and Draw run each one only while
            // it is visible.
            particles = new Widget[] { slotmachine.Coins, slotmachine.Glows, slotmachine.Fireworks };

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            slotmachine.LoadContent(manager.ContentByName("game"));
            slotmachine.FadeInTransition(TimeSpan.FromMilliseconds(500));
        }

        protected override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();

            if (keys.IsKeyDown(Keys.Escape))
                Exit();

            // One Space press does one thing, chosen by state: it starts a game when Ready and
            // stops the reels while Spinning. Otherwise it cuts a running win animation short, if
            // CanStop allows that.
            if (Pressed(keys, Keys.Space))
            {
                if (slotmachine.SlotState == SlotMachineState.Ready)
                    StartGame();
                else if (slotmachine.SlotState == SlotMachineState.Spinning)
                    slotmachine.Stop();
                else if (slotmachine.CanStop)
                    slotmachine.AbortWinAnimation();
            }

            if (Pressed(keys, Keys.I))
                slotmachine.WinLineInfoVisible = !slotmachine.WinLineInfoVisible;

            if (Pressed(keys, Keys.A))
                slotmachine.AutoStart = !slotmachine.AutoStart;

            // This is stored after every Pressed check of the frame. Storing it earlier would make
            // the later checks see the key as already down and miss the press.
            lastKeys = keys;

            // With AutoStart on, a new game begins on the first frame the machine is Ready again,
            // with no key needed.
            if (slotmachine.AutoStart && slotmachine.SlotState == SlotMachineState.Ready)
                StartGame();

            manager.Update(gameTime);
            slotmachine.Update(gameTime);

            foreach (Widget effect in particles)
                if (effect.Visible)
                    effect.Update(gameTime);

            if (featureBoardFade.Enabled)
            {
                featureBoardFade.Update(gameTime);

                // This is checked right after the timer's Update, so the unload runs once, on the
                // frame the fade ends.
                if (!featureBoardFade.Enabled)
                {
                    slotmachine.UnloadFeatureContent();
                    manager.ContentByName("feature").Unload();
                }
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            slotmachine.Draw(spriteBatch);

            // The particles are drawn after the machine so they lie on top of the reels.
            foreach (Widget effect in particles)
                if (effect.Visible)
                    effect.Draw(spriteBatch);

            base.Draw(gameTime);
        }

        private bool Pressed(KeyboardState keys, Keys key)
        {
            // True only on the frame the key goes down; holding the key does not repeat the press.
            return keys.IsKeyDown(key) && lastKeys.IsKeyUp(key);
        }

        private void StartGame()
        {
            slotmachine.StopWinAnimation();

            // Free games cost no stake; only base games add to the staked total.
            if (!slotmachine.Feature)
                PlayerAccount.AddStake(player.Logic.Einsatz);

            slotmachine.Start();
        }

        /// <summary>
        /// Writes the game's line, books the win and starts or ends the feature.
        /// </summary>
        private void DoOnFinished(object sender, EventArgs e)
        {
            if (slotmachine.Feature)
            {
                Console.WriteLine("Free game: total win {0}, free games left {1}", slotmachine.TotalWin, slotmachine.FeatureCount);

                // When the last free game ends, the feature's TotalWin is booked once as a whole.
                // The feature state is then cleared, and the board fades out before its content is
                // unloaded.
                if (slotmachine.FeatureCount == 0)
                {
                    Console.WriteLine("Feature ended: total win {0}", slotmachine.TotalWin);
                    PlayerAccount.AddWin(slotmachine.TotalWin);

                    slotmachine.Feature = false;
                    slotmachine.ResetLocked();
                    slotmachine.ShowFeatureGameboard(false);
                    featureBoardFade.Start(TimeSpan.FromMilliseconds(500));
                }
            }
            else
            {
                Console.WriteLine("Game: total win {0}", slotmachine.TotalWin);

                if (slotmachine.ScatterCount >= 2)
                {
                    Console.WriteLine("Feature: {0} free games", FeatureGames);

                    // Feature is set here, before the next StartGame, so the free games that
                    // follow book no stake.
                    slotmachine.Feature = true;
                    slotmachine.FeatureCount = FeatureGames;
                    slotmachine.LoadFeatureContent(manager.ContentByName("feature"));
                    slotmachine.ShowFeatureGameboard(true);
                }
                else
                    PlayerAccount.AddWin(slotmachine.TotalWin);
            }
        }
    }
}
