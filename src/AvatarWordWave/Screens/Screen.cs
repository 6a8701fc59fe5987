/*
 * Keeps a screen's sprites and texts in two lists, in the order they were added, so removal can
 * cut each list back to a mark. LoadScene records the list lengths before it adds a scene, and
 * UnloadScene later removes everything from that mark on. Destroy removes everything, destroys any
 * popups, unloads the content manager and drops the layer. Popups are child screens created by
 * type name. They run from the parent's Activity and are destroyed as soon as they report
 * IsActivityFinished.
 */
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Math;

namespace AvatarWordWave.Screens
{
    public class Screen
    {
        protected string mContentManagerName;
        protected Layer mLayer;
        protected SpriteList mSprites = new SpriteList();
        protected PositionedObjectList<Text> mTexts = new PositionedObjectList<Text>();

        private List<Screen> mPopups = new List<Screen>();
        /// <summary>
        /// These marks are set by LoadScene. For example, with 5 sprites held and a 3-sprite scene
        /// loaded, the mark is 5, so UnloadScene removes the last 3.
        /// </summary>
        private int mLastSceneSprites = 0;
        private int mLastSceneTexts = 0;

        public bool IsActivityFinished { get; set; }
        public string NextScreen { get; set; }

        public Screen(string contentManagerName)
        {
            mContentManagerName = contentManagerName;
        }

        public virtual void Initialize(bool addToManagers)
        {
        }

        public virtual void Activity(bool firstTimeCalled)
        {
            // The loop runs backwards so that removing a finished popup does not skip the one
            // after it. Popups are never told that a call is their first.
            for (int i = mPopups.Count - 1; i > -1; i--)
            {
                Screen popup = mPopups[i];
                popup.Activity(false);
                if (popup.IsActivityFinished)
                {
                    popup.Destroy();
                    mPopups.Remove(popup);
                }
            }
        }

        public virtual void Destroy()
        {
            // Cutting the lists back to zero removes every sprite and text from the managers
            // before the content they use is unloaded.
            RemoveFrom(0, 0);
            for (int i = 0; i < mPopups.Count; i++)
                mPopups[i].Destroy();
            mPopups.Clear();
            FlatRedBallServices.Unload(mContentManagerName);
            if (mLayer != null)
                SpriteManager.RemoveLayer(mLayer);
        }

        public Scene LoadScene(string file, Layer layer)
        {
            Scene scene = FlatRedBallServices.Load<Scene>(file, mContentManagerName);
            mLastSceneSprites = mSprites.Count;
            mLastSceneTexts = mTexts.Count;
            scene.AddToManagers(layer);
            for (int i = 0; i < scene.Sprites.Count; i++)
                mSprites.Add(scene.Sprites[i]);
            for (int i = 0; i < scene.Texts.Count; i++)
                mTexts.Add(scene.Texts[i]);
            return scene;
        }

        // takes out the last loaded scene and whatever was added to mSprites/mTexts after it
        public void UnloadScene()
        {
            RemoveFrom(mLastSceneSprites, mLastSceneTexts);
        }

        private void RemoveFrom(int firstSprite, int firstText)
        {
            while (mSprites.Count > firstSprite)
            {
                Sprite sprite = mSprites[mSprites.Count - 1];
                mSprites.Remove(sprite);
                SpriteManager.RemoveSprite(sprite);
            }
            while (mTexts.Count > firstText)
            {
                Text text = mTexts[mTexts.Count - 1];
                mTexts.Remove(text);
                TextManager.RemoveText(text);
            }
        }

        public Screen LoadPopup(string typeName, bool useNewLayer)
        {
            Screen popup = ScreenManager.CreateScreen(typeName);
            if (useNewLayer)
                popup.mLayer = SpriteManager.AddLayer();
            popup.Initialize(true);
            mPopups.Add(popup);
            return popup;
        }
    }
}
