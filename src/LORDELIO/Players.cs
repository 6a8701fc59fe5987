/*
 * Keeps one player's setup and per-match values and manages that player's 3D avatar. Ranking and
 * player type are changed by menu-style calls that also return a display label. The avatar methods
 * use the signed-in gamer's own avatar description when one can be fetched, blocking until it
 * arrives, and otherwise use a random description. The loading and changing methods end by
 * submitting the avatar's scene object to the active game state's avatar manager. The change
 * methods take it out first and submit it again afterward. RemoveAvatarFromScreen takes the avatar
 * out of the managers but keeps the reference, so later loads reuse the same object.
 */
using FlatRedBall;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System;
using AvatarWordWave;

namespace LORDELIO
{
    #region Player Data

    public class Players
    {
        public PlayerType playerType = PlayerType.Local;
        /// <summary>
        /// Starts at Amateur; ResetForNewMatch sets it to College.
        /// </summary>
        public Ranking ranking = Ranking.Amateur;
        public int playerID;
        public PlayerStatus status = PlayerStatus.Idle;
        public PlayerIndex pIndex;
        public bool assignedIndex = false;
        public string Name = "";
        public AvatarWrapper.MyAvatar avatar;
        public SignedInGamer gamer;
        public int Level;
        public int Experience;
        public double RaceTime;
        public int RaceScore;
        public int Funds;
        public GCColor color = new GCColor(Color.Red);

        public Players()
        {
        }

        public Players(GCColor _color)
        {
            color = _color;
        }

        /// <summary>
        /// Clears the per-match values and reloads level and experience from the player's stored
        /// career. AI players, and players with no career found, start at level 0 with no
        /// experience. The current level and experience are also copied into the career's
        /// last-level fields, and the avatar gets fresh game stats stamped with the name and the
        /// current time.
        /// </summary>
        public void ResetForNewMatch()
        {
            ranking = Ranking.College;
            status = PlayerStatus.Idle;
            RaceTime = 0;
            RaceScore = 0;
            Funds = 0;

            Career career = null;

            if (playerType != PlayerType.AI)
            {
                career = Statistics.GetCareer(Name);
            }

            if (career != null)
            {
                Level = career.Level;
                Experience = career.Totals.Experience;
                career.lastLevel = career.Level;
                career.lastExperience = career.Totals.Experience;
            }
            else
            {
                Level = 0;
                Experience = 0;
            }
            if (avatar != null)
            {
                avatar.GameStat = new GameStats();
                avatar.GameStat.gamertag = Name;
                avatar.GameStat.timestamp = DateTime.Now;
                if (playerType != PlayerType.AI)
                {
                    // Non-AI players keep their awards object and take in the career's earned
                    // awards; AI players get an empty Awards instead.
                    avatar.Awarded.UpdateAwards(career.AwardsEarned, false);
                }
                else {
                    avatar.Awarded = new Awards();
                }
            }

        }

        /// <summary>
        /// A non-zero moved is a toggle, not a step, so its sign is ignored. In a local game it
        /// turns a Local player into AI and any other type into Local; in other game types the type
        /// stays the same. The label is then returned, with SignedInLocal shown as "SignedIn" and
        /// SignedInNetwork as "Network".
        /// </summary>
        public string GetPlayerType(int moved)
        {
            if (moved != 0)
            {
                GameType gameType = GameData.gameType;

                switch (gameType)
                {
                    case GameType.Local:
                        {
                            if (playerType == PlayerType.Local)
                            {
                                playerType = PlayerType.AI;
                            }
                            else
                            {
                                playerType = PlayerType.Local;
                            }
                        }
                        break;
                }


            }

            switch (playerType)
            {
                case PlayerType.AI:
                    return "AI";

                case PlayerType.Host:
                    return "Host";

                case PlayerType.Local:
                    return "Local";

                case PlayerType.Multiplayer:
                    return "Multiplayer";

                case PlayerType.Observer:
                    return "Observer";

                case PlayerType.SignedInLocal:
                    return "SignedIn";

                case PlayerType.SignedInNetwork:
                    return "Network";

            }

            return "";
        }

        /// <summary>
        /// Only Local, SignedInLocal and AI players can change rank. moved is added to the enum's
        /// integer value and the result is clamped between Highschool and Champion, so moved 0 only
        /// reads the label. Example: at Champion, moved 1 goes past Champion and is clamped back to
        /// Champion.
        /// </summary>
        public string GetRanking(int moved)
        {
            switch (playerType)
            {
                case PlayerType.Local:
                case PlayerType.SignedInLocal:
                case PlayerType.AI:

                    ranking = (Ranking)((int) ranking + moved);
                    if (ranking < Ranking.Highschool)
                    {
                        ranking = Ranking.Highschool;
                    }
                    else if (ranking > Ranking.Champion)
                    {
                        ranking = Ranking.Champion;
                    }

                    break;
            }

            switch (ranking)
            {
                case Ranking.Highschool:
                    return "Highschool";

                case Ranking.College:
                    return "College";

                case Ranking.Amateur:
                    return "Amateur";

                case Ranking.Professional:
                    return "Professional";

                case Ranking.Champion:
                    return "Champion";

            }

            return "";
        }

        /// <summary>
        /// Builds a new avatar when there is none, or refreshes the description of the existing
        /// one. The gamer's own description is used only when assignedIndex is set, gamer is
        /// non-null and the fetched description is valid; otherwise a random description is used.
        /// </summary>
        public void LoadAvatar(Camera cam, bool addToSpriteManager, int pNum)
        {
            if (avatar == null)
            {
                if (assignedIndex)
                {
                    if (gamer != null)
                    {
                        var asyncResult = AvatarDescription.BeginGetFromGamer(gamer, null, null);
                        // Blocks the calling thread until the gamer's avatar description has been
                        // fetched.
                        asyncResult.AsyncWaitHandle.WaitOne();
                        AvatarDescription avDesc = AvatarDescription.EndGetFromGamer(asyncResult);
                        if (avDesc.IsValid)
                        {
                            avatar = new AvatarWrapper.MyAvatar(avDesc, pNum);
                        }
                        else
                        {
                            avatar = new AvatarWrapper.MyAvatar(AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f)), pNum);
                        }
                    }
                    else
                    {
                        avatar = new AvatarWrapper.MyAvatar(AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f)), pNum);
                    }
                }
                else
                {
                    avatar = new AvatarWrapper.MyAvatar(AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f)), pNum);
                }
            }
            else
            {
                if (assignedIndex)
                {
                    if (gamer != null)
                    {
                        var asyncResult = AvatarDescription.BeginGetFromGamer(gamer, null, null);
                        asyncResult.AsyncWaitHandle.WaitOne();
                        AvatarDescription avDesc = AvatarDescription.EndGetFromGamer(asyncResult);
                        if (avDesc.IsValid)
                        {
                            avatar.Description = avDesc;
                        }
                        else
                        {
                            avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
                        }
                    }
                    else
                    {
                        // Without a gamer, an existing valid description is kept; it is replaced
                        // with a random one only if it is missing or invalid.
                        if (avatar.Description == null || !avatar.Description.IsValid)
                            avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
                    }
                }
                else
                {
                    if (avatar.Description == null || !avatar.Description.IsValid)
                        avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
                }
            }

            if (avatar != null)
            {
                // Starts the looping standing animation, labels the scene object with the player's
                // name and hands it to the active state's avatar manager.
                avatar.StartAnimation(AvatarAnimationPreset.Stand0, true);
                avatar.avatarSB.Name = Name;
                AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Submit(avatar.avatarSB);
            }
        }

        /// <summary>
        /// Always creates a new random avatar object and does not take an earlier one out of the
        /// managers; RemoveAvatarAndLoadRandomOne does that first.
        /// </summary>
        public void LoadRandomAvatar(Camera cam, bool addToSpriteManager, int pNum)
        {
            avatar = new AvatarWrapper.MyAvatar(AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f)), pNum);
            
            if (avatar != null)
            {
                avatar.StartAnimation(AvatarAnimationPreset.Stand0, true);
                avatar.avatarSB.Name = Name;
                AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Submit(avatar.avatarSB);
            }
        }

        /// <summary>
        /// Expects an avatar to exist. The scene object is taken out of the avatar manager before
        /// the description changes and is submitted again afterward. The look is random when
        /// fromSignedInGamer is false, when there is no gamer, or when the fetched description is
        /// invalid.
        /// </summary>
        public void ChangeAvatar(bool fromSignedInGamer)
        {

            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(avatar.avatarSB);
            if (fromSignedInGamer)
            {
                if (gamer != null)
                {
                    var asyncResult = AvatarDescription.BeginGetFromGamer(gamer, null, null);
                    asyncResult.AsyncWaitHandle.WaitOne();
                    AvatarDescription avDesc = AvatarDescription.EndGetFromGamer(asyncResult);
                    if (avDesc.IsValid)
                    {
                        avatar.Description = avDesc;
                    }
                    else
                    {
                        avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
                    }
                }
                else
                {
                    avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
                }
            }
            else
            {
                avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
            }

            avatar.avatarSB.Name = Name;
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Submit(avatar.avatarSB);

        }

        /// <summary>
        /// Follows the same remove, set and resubmit order, but uses a description supplied by the
        /// caller without checking that it is valid.
        /// </summary>
        public void ChangeAvatar(AvatarDescription desc)
        {

            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(avatar.avatarSB);

            avatar.Description = desc;

            avatar.avatarSB.Name = Name;
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Submit(avatar.avatarSB);

        }

        /// <summary>
        /// When the gamer's description is valid and the avatar already has it, a random look is
        /// chosen. Otherwise a draw from Next(100) above 40 picks a random look and any lower draw
        /// picks the gamer's; over draws 0 to 99 that gives 59 random outcomes and 41 gamer
        /// outcomes. With no gamer, or with an invalid description, the look is always random.
        /// </summary>
        public void RandomizeAvatar()
        {
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(avatar.avatarSB);

            if (gamer != null)
            {
                var asyncResult = AvatarDescription.BeginGetFromGamer(gamer, null, null);
                asyncResult.AsyncWaitHandle.WaitOne();
                AvatarDescription avDesc = AvatarDescription.EndGetFromGamer(asyncResult);
                if (avDesc.IsValid)
                {
                    if (avatar.Description == avDesc) {
                        avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
                    } else if (FlatRedBallServices.Random.Next(100) > 40) {
                        avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
                    } else {
                        avatar.Description = avDesc;
                    }
                }
                else
                {
                    avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
                }
            }
            else
            {
                avatar.Description = AvatarDescription.CreateRandom(AvatarWrapper.MyAvatar.BodyType(.75f));
            }

            avatar.avatarSB.Name = Name;
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Submit(avatar.avatarSB);
        }

        /// <summary>
        /// Rebuilds the avatar from its current description using the SpriteManager camera's view
        /// and projection. It clears looping multi-animations on the avatar of
        /// GameData.Player[pNum], which is this player's avatar only if the index matches. It
        /// submits the scene object without taking it out of the manager first.
        /// </summary>
        public void ShowAvatar(Camera cam, bool addToLayer, int pNum)
        {
            avatar.AvatarReinitializer(avatar.Description, SpriteManager.Camera.View, SpriteManager.Camera.Projection);
            GameData.Player[pNum].avatar.RemoveAllMultiAnimationsLoopsNow();
            avatar.StartAnimation(AvatarAnimationPreset.Stand0, true);
            avatar.avatarSB.Name = Name;
            AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Submit(avatar.avatarSB);
        }

        /// <summary>
        /// Takes the old avatar off screen, then replaces it with a new random avatar object.
        /// </summary>
        public void RemoveAvatarAndLoadRandomOne(Camera cam, bool addToSpriteManager, int pNum)
        {
            RemoveAvatarFromScreen();
            LoadRandomAvatar(cam, addToSpriteManager, pNum);
        }

        /// <summary>
        /// The avatar reference survives RemoveAvatarFromScreen, so LoadAvatar takes its
        /// existing-avatar branch and updates the description instead of creating a new object.
        /// </summary>
        public void UpdateAvatar(Camera cam, bool addToSpriteManager, int pNum)
        {
            RemoveAvatarFromScreen();
            LoadAvatar(cam, addToSpriteManager, pNum);
        }

        /// <summary>
        /// Does nothing when there is no avatar; otherwise takes it out of the avatar manager and
        /// its other managers but keeps the reference.
        /// </summary>
        public void RemoveAvatarFromScreen()
        {
            if (avatar != null)
            {
                AvatarWordWaveGame.instance.ActiveGameState.SunBurn.AvatarManager.Remove(avatar.avatarSB);
                avatar.RemoveObjectsFromManagers();
            }
        }
    }
    #endregion
}
