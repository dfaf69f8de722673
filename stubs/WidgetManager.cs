// Stand-in for the maker's framework (RENNONEX.Core): the widget manager that the start creates,
// its timer list, a sound output that writes each call on the console, and a content manager
// that reads the placeholder PNGs (no XNB pipeline runs here).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Timer;
using SpriteSheetRuntime;

namespace RENNONEX.Core
{
    public class WidgetManager : IWidgetManager
    {
        private readonly IServiceProvider services;
        private readonly string rootDirectory;
        private readonly Dictionary<string, ContentManager> contents = new Dictionary<string, ContentManager>();

        public WidgetManager(IServiceProvider services, string rootDirectory)
        {
            this.services = services;
            this.rootDirectory = rootDirectory;

            SoundManager = new SoundManager();
            Timer = new TimerManager();
        }

        public SoundManager SoundManager { get; private set; }
        public TimerManager Timer { get; private set; }
        public bool InGameLoading { get; set; }

        public ContentManager ContentByName(string name)
        {
            lock (contents)
            {
                ContentManager content;
                if (!contents.TryGetValue(name, out content))
                {
                    content = new PngContentManager(services, rootDirectory);
                    contents.Add(name, content);
                }
                return content;
            }
        }

        public void Update(GameTime gameTime)
        {
            Timer.Update(gameTime);
        }
    }

    /// <summary>
    /// Named timers. A timer counts as run out once its time is up, or when it was never started.
    /// </summary>
    public class TimerManager
    {
        private readonly Dictionary<string, SimpleTimer> timers = new Dictionary<string, SimpleTimer>();

        public void AddTimer(string name, TimeSpan time)
        {
            timers[name] = new SimpleTimer();
        }

        public void StartTimer(string name, TimeSpan time)
        {
            timers[name].Start(time);
        }

        public bool CheckTimerState(string name)
        {
            return !timers[name].Enabled;
        }

        public void Update(GameTime gameTime)
        {
            foreach (SimpleTimer timer in timers.Values)
                timer.Update(gameTime);
        }
    }

    /// <summary>
    /// Sound output stand-in: each call writes one line with the sound's name.
    /// </summary>
    public class SoundManager
    {
        private string song;

        public void PlaySound(string name, bool loop, int channel = 0)
        {
            Console.WriteLine("PlaySound " + name);
        }

        public void PlayMusic(string name, bool loop)
        {
            song = name;
            Console.WriteLine("PlayMusic " + name);
        }

        public void StopMusic(string name)
        {
            Console.WriteLine("StopMusic " + name);
        }

        public void FadeOutSong(bool pause, bool fade, float volume, TimeSpan time)
        {
            Console.WriteLine("FadeOutSong " + song);
        }

        public void ResumeSongFadeIn(TimeSpan time)
        {
            Console.WriteLine("ResumeSongFadeIn " + song);
        }
    }

    /// <summary>
    /// Loads RootDirectory/name.png as a Texture2D, and for a SpriteSheet that PNG plus name.txt
    /// beside it, one source rectangle "x y w h" a line. Caches per name; Unload disposes.
    /// </summary>
    public class PngContentManager : ContentManager
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public PngContentManager(IServiceProvider services, string rootDirectory)
            : base(services, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            lock (loaded)
            {
                object asset;
                if (!loaded.TryGetValue(assetName, out asset))
                {
                    asset = typeof(T) == typeof(SpriteSheet) ? LoadSpriteSheet(assetName) : LoadTexture(assetName);
                    loaded.Add(assetName, asset);
                }
                return (T)asset;
            }
        }

        public override void Unload()
        {
            lock (loaded)
            {
                foreach (object asset in loaded.Values)
                {
                    Texture2D texture = asset is SpriteSheet ? ((SpriteSheet)asset).Texture : (Texture2D)asset;
                    texture.Dispose();
                }
                loaded.Clear();
            }
        }

        private Texture2D LoadTexture(string assetName)
        {
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService));

            using (FileStream stream = File.OpenRead(Path.Combine(RootDirectory, assetName + ".png")))
                return Texture2D.FromStream(graphics.GraphicsDevice, stream);
        }

        private SpriteSheet LoadSpriteSheet(string assetName)
        {
            List<Rectangle> rectangles = new List<Rectangle>();

            foreach (string line in File.ReadAllLines(Path.Combine(RootDirectory, assetName + ".txt")))
            {
                string[] v = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (v.Length == 4)
                    rectangles.Add(new Rectangle(int.Parse(v[0]), int.Parse(v[1]), int.Parse(v[2]), int.Parse(v[3])));
            }

            return new SpriteSheet(LoadTexture(assetName), rectangles);
        }
    }
}
