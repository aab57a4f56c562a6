// Stand-in for the Unity engine: Social (Game Center / Play sign-in). No platform is reached:
// sign-in never succeeds and the local user stays signed out.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new StandInLocalUser();

        /// <summary>The signed-out local user; Authenticate answers false at once.</summary>
        class StandInLocalUser : ILocalUser
        {
            public string userName => string.Empty;
            public string id => string.Empty;
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback(false);
            public void Authenticate(Action<bool, string> callback) => callback(false, "No sign-in platform on this player");
        }
    }
}
