/*
 * Keeps a static pool of pickup sprites, each with a collision sphere, that fade and drift when
 * disabled and come back after a fixed delay. Initialize fills the pool and must run before
 * Update, CollidesWithAnyPowerUp or RemoveFromManagers, because each of them reads the list.
 * Update spreads the respawn check over five calls. Each PowerUp keeps its sprite and sphere in
 * step through the Center and Scale properties.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace LORDELIO
{
    public class PowerUpPool
    {
        /// <summary>
        /// Per-type scales; both Initialize overloads set all four to the same value, and SetScale
        /// changes one of them afterward.
        /// </summary>
        private static float ScaleBoost = 1.0f;
        private static float ScaleCoin = 1.0f;
        private static float ScalePrimaryAmmo = 1.0f;
        private static float ScaleSecondaryAmmo = 1.0f;

        static int curCheck = 0;

        public static List<PowerUp> powerUp;

        public PowerUpPool()
        {
        }

        /// <summary>
        /// Every entry is of type Random with the gem texture and starts hidden. The list is
        /// replaced without taking the old sprites out of the sprite manager; RemoveFromManagers
        /// does that.
        /// </summary>
        public static void Initialize(float scale, int totalPowerUps)
        {
            ScaleBoost = scale;
            ScaleCoin = scale;
            ScalePrimaryAmmo = scale;
            ScaleSecondaryAmmo = scale;

            powerUp = new List<PowerUp>(totalPowerUps);

            for (int i = 0; i < totalPowerUps; i++)
            {
                powerUp.Add(new PowerUp(PowerUpType.Random, scale, false));
            }

        }

        /// <summary>
        /// Entries are laid out in order: all Boost, then Coin, PrimaryAmmo and SecondaryAmmo.
        /// Example: counts 2, 3, 1, 1 put Boost at 0-1, Coin at 2-4, PrimaryAmmo at 5 and
        /// SecondaryAmmo at 6.
        /// </summary>
        public static void Initialize(float scale, int numBoost, int numCoin, int numPA, int numSA)
        {
            ScaleBoost = scale;
            ScaleCoin = scale;
            ScalePrimaryAmmo = scale;
            ScaleSecondaryAmmo = scale;

            int totalPowerUps = numBoost + numCoin + numPA + numSA;
            powerUp = new List<PowerUp>(totalPowerUps);

            for (int i = 0; i < numBoost; i++)
            {
                powerUp.Add(new PowerUp(PowerUpType.Boost, scale, false));
            }

            for (int i = 0; i < numCoin; i++)
            {
                powerUp.Add(new PowerUp(PowerUpType.Coin, scale, false));
            }

            for (int i = 0; i < numPA; i++)
            {
                powerUp.Add(new PowerUp(PowerUpType.PrimaryAmmo, scale, false));
            }

            for (int i = 0; i < numSA; i++)
            {
                powerUp.Add(new PowerUp(PowerUpType.SecondaryAmmo, scale, false));
            }

        }

        /// <summary>
        /// Scales the given radius by 1.5 before the per-item test and stops at the first hit; an
        /// empty pool gives false. Example: an item with scale 2 has sphere radius 3, a radius of 1
        /// becomes 1.5, and a hit needs a distance of 4.5 or less.
        /// </summary>
        public static bool CollidesWithAnyPowerUp(Vector3 position, float radius)
        {


            if (powerUp.Count > 0)
            {
                for (int i = 0; i < powerUp.Count; i++)
                {
                    if (powerUp[i].CollidesWith(position, radius * 1.5f))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        public static void SetScale(PowerUpType type, float scale)
        {
            switch (type)
            {
                case PowerUpType.Boost:
                    ScaleBoost = scale;
                    break;
                case PowerUpType.Coin:
                    ScaleCoin = scale;
                    break;
                case PowerUpType.PrimaryAmmo:
                    ScalePrimaryAmmo = scale;
                    break;
                case PowerUpType.SecondaryAmmo:
                    ScaleSecondaryAmmo = scale;
                    break;
            }
        }

        public static float GetScale(PowerUpType type)
        {
            switch (type)
            {
                case PowerUpType.Boost:
                    return ScaleBoost;
                case PowerUpType.Coin:
                    return ScaleCoin;
                case PowerUpType.PrimaryAmmo:
                    return ScalePrimaryAmmo;
                case PowerUpType.SecondaryAmmo:
                    return ScaleSecondaryAmmo;
                default:
                    return 1.0f;
            }
        }

        /// <summary>
        /// Checks one slice of the pool per call. Slice k covers [k*(Count/5), (k+1)*(Count/5)),
        /// and slice 4 runs to Count so the remainder is included. Example with 12 items: slices
        /// 0-1, 2-3, 4-5, 6-7 and 8-11. With fewer than 5 items only slice 4 has any entries, and
        /// it covers them all. The counter moves before the check, so the first call looks at slice
        /// 1.
        /// </summary>
        public static void Update()
        {
            curCheck++;
            if (curCheck > 4)
                curCheck = 0;

            int end = (curCheck == 4) ? powerUp.Count : (curCheck + 1) * (powerUp.Count / 5);
            for(int i = curCheck * (powerUp.Count / 5); i < end; i++)
            {
                // Only items that were enabled at some point and are now disabled respawn; items
                // built hidden have never been marked used and stay off.
                if (powerUp[i].IsUsed && !powerUp[i].Enabled)
                {
                    if(FlatRedBall.TimeManager.CurrentTime >= powerUp[i].timeToRespawn)
                    {
                        // Restores the texture for the current type without changing the type,
                        // then re-enables the item, which resets fade, motion and position.
                        powerUp[i].UpdateTexture(powerUp[i].type, false);
                        powerUp[i].Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Takes every sprite out of the sprite manager but leaves the list and its entries in
        /// place.
        /// </summary>
        public static void RemoveFromManagers()
        {
            for (int i = powerUp.Count - 1; i >= 0; i--)
            {
                powerUp[i].RemoveVisualFromManagers();
            }
        }

    }

    public class PowerUp
    {
        /// <summary>
        /// Seconds from being disabled until the item may respawn.
        /// </summary>
        double timeToStay = 5.0f;
        float alphaRate = 1.0f;
        Vector3 velocity = Vector3.Up * 2;
        Vector3 startPos = Vector3.Zero;
        float strength = 1.0f;

        public int trackSector;
        
        FlatRedBall.Sprite visual;
        BoundingSphere sphere;

        public BoundingSphere bSphere
        {
            get { return sphere; }
        }

        public PowerUpType type;

        bool isUsed;
        bool _enabled;
        public bool IsUsed { get { return isUsed; } }
        /// <summary>
        /// Enabling marks the item as used and restores the sprite: visible, opaque, with no fade
        /// or motion, at its start position. Disabling does not hide the sprite; it starts a fade
        /// at alphaRate plus the drift and records the time that timeToRespawn counts from.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value == true)
                {
                    isUsed = value;
                    visual.Visible = value;
                    visual.Alpha = 1.0f;
                    visual.AlphaRate = 0.0f;
                    visual.ScaleX = Scale;
                    visual.ScaleY = Scale;
                    visual.Velocity = Vector3.Zero;
                    Center = startPos;
                }
                else
                {
                    visual.AlphaRate = -alphaRate;
                    visual.Velocity = velocity;
                    lastCaptureAt = FlatRedBall.TimeManager.CurrentTime;
                }
                _enabled = value;
            }
        }
        /// <summary>
        /// Reading Center copies the sprite's current position into the sphere, because the sprite
        /// may have drifted; setting Center also moves the respawn point.
        /// </summary>
        public Vector3 Center { get { sphere.Center = visual.Position; return visual.Position; } set { visual.Position = value; sphere.Center = value; startPos = value; } }
        /// <summary>
        /// The sphere radius is 1.5 times the sprite scale.
        /// </summary>
        public float Scale { get { return visual.ScaleX; } set { visual.ScaleX = value; visual.ScaleY = value; sphere.Radius = value * 1.5f; } }
        double lastCaptureAt;
        public double timeToRespawn { get { return lastCaptureAt + timeToStay; } }

        public PowerUp()
        {
        }

        public PowerUp(PowerUpType pUpType, float scale, bool visible)
        {

            switch (pUpType)
            {
                case PowerUpType.Boost:
                    visual = FlatRedBall.SpriteManager.AddSprite(HUD.booster);
                    break;
                case PowerUpType.Coin:
                    visual = FlatRedBall.SpriteManager.AddSprite(HUD.coin);
                    break;
                case PowerUpType.PrimaryAmmo:
                    visual = FlatRedBall.SpriteManager.AddSprite(HUD.primaryAmmo);
                    break;
                case PowerUpType.SecondaryAmmo:
                    visual = FlatRedBall.SpriteManager.AddSprite(HUD.secondaryAmmo);
                    break;
                case PowerUpType.Random:
                    visual = FlatRedBall.SpriteManager.AddSprite(HUD.gem);
                    break;
            }

            sphere = new BoundingSphere();

            this.type = pUpType;
            // With visible false, as the pool passes it, the item is not marked used and its
            // sprite starts the fade and drift immediately.
            this.Enabled = visible;
            this.Scale = scale;
        }

        public void UpdateTexture(PowerUpType pUpType, bool changeType)
        {
            switch (pUpType)
            {
                case PowerUpType.Boost:
                    visual.Texture = HUD.booster;
                    break;
                case PowerUpType.Coin:
                    visual.Texture = HUD.coin;
                    break;
                case PowerUpType.PrimaryAmmo:
                    visual.Texture = HUD.primaryAmmo;
                    break;
                case PowerUpType.SecondaryAmmo:
                    visual.Texture = HUD.secondaryAmmo;
                    break;
                case PowerUpType.Random:
                    visual.Texture = HUD.gem;
                    break;
            }

            if(changeType)
                type = pUpType;
            visual.ScaleX = Scale;
            visual.ScaleY = Scale;
        }

        public bool CollidesWith(BoundingSphere bSphere)
        {
            if (sphere.Contains(bSphere) == ContainmentType.Disjoint)
                return false;
            return true;
        }

        /// <summary>
        /// Uses the stored sphere center, which is refreshed only when Center is read or set.
        /// </summary>
        public bool CollidesWith(Vector3 pos, float radius)
        {

            if (Vector3.Distance(sphere.Center, pos) <= sphere.Radius + radius)
                return true;

            return false;
        }

        public void RemoveVisualFromManagers()
        {
            FlatRedBall.SpriteManager.RemoveSprite(visual);
        }
    }
}
