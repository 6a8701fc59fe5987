// Stand-in for Microsoft.Xna.Framework.GamerServices gamers (Xbox LIVE sign-in): nobody ever signs in,
// so SignedInGamers is empty and SignedIn/SignedOut never fire.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public static ReadOnlyCollection<SignedInGamer> SignedInGamers { get; } =
            new ReadOnlyCollection<SignedInGamer>(new List<SignedInGamer>());

        public string Gamertag { get; protected set; }
    }

    public sealed class SignedInGamer : Gamer
    {
        private SignedInGamer() { }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public GamerProfile GetProfile() { return new GamerProfile(); }

#pragma warning disable CS0067 // nobody signs in or out here
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;
#pragma warning restore CS0067
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public sealed class GamerProfile
    {
        /// <summary>No gamer picture: an empty stream.</summary>
        public System.IO.Stream GetGamerPicture() { return new System.IO.MemoryStream(); }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>Runs the Guide: a screen shown during one update is closed at the next.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            Guide.IsVisible = false;
            base.Update(gameTime);
        }
    }
}
