/*
 * Caches assets by name. Load reads an ".asset" resource under Root through a ContentReader only
 * on the first request for a name, then returns the cached object cast to T. Unload disposes
 * disposable assets and removes them from the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ThreeDWorld
{
    public class ContentManager
    {
        private Dictionary<string, object> Assets {get; set;}
        public Game Game {get; private set;}
        public string Root {get; set;}
        public string AssetName { get; private set; }

        public ContentManager(Game game)
        {
            Assets = new Dictionary<string,object>();
            Game = game;
            Root = @"/ContentBuild;component/Content/";
            AssetName = "";
        }

        public void Unload()
        {
            foreach (object a in Assets.Values)
            {
                if (a is IDisposable)
                {
                    (a as IDisposable).Dispose();
                }
            }

            Assets.Clear();
        }

        public void Unload(string assetName)
        {
            // An unknown name throws KeyNotFoundException from the dictionary.
            object a = Assets[assetName];

            if (a is IDisposable)
            {
                (a as IDisposable).Dispose();
            }

            Assets.Remove(assetName);
        }

        public T Load<T>(string assetName)
        {
            if (!Assets.ContainsKey(assetName))
            {
                ContentReader r = null;
                AssetName = assetName;

                try
                {
                    r = new ContentReader(this, Application.GetResourceStream(new Uri(Root + assetName + ".asset", UriKind.RelativeOrAbsolute)).Stream);
                    // If reading throws, nothing is cached and the finally block still closes the
                    // reader.
                    Assets.Add(assetName, r.ReadObject<T>());
                }
                finally
                {
                    if (r != null)
                    {
                        r.Close();
                    }
                }
            }

            // Requesting a cached name with a T that the stored object is not throws
            // InvalidCastException here.
            return (T)Assets[assetName];
        }
    }
}
