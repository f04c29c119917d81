// Stand-in for Unity Gaming Services (Unity.Services.Authentication: anonymous sign-in): not the real library.
using System;
using System.Threading.Tasks;
using Unity.Services.Core;
using UnityEngine;

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        private const string DefaultProfile = "default";

        static AuthenticationService()
        {
            Engine.Resetting += () => Instance = new AuthenticationService();
        }

        public static AuthenticationService Instance { get; private set; } = new AuthenticationService();

        public string Profile { get; private set; } = DefaultProfile;
        public string PlayerId { get; private set; }
        public bool IsSignedIn => PlayerId != null;

        internal void UseProfile(string profile)
        {
            Profile = string.IsNullOrEmpty(profile) ? DefaultProfile : profile;
        }

        // The player id is derived from the profile, so the same profile signs in as the same player.
        public Task SignInAnonymouslyAsync()
        {
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                throw new InvalidOperationException("Unity Services must be initialized before signing in.");
            }
            if (IsSignedIn)
            {
                throw new InvalidOperationException("The player is already signed in.");
            }
            PlayerId = MakePlayerId(Profile + "#0");
            return Task.CompletedTask;
        }

        public void SignOut(bool clearCredentials)
        {
            PlayerId = null;
        }

        public void SwitchProfile(string profile)
        {
            if (IsSignedIn)
            {
                throw new InvalidOperationException("Sign out before switching profile.");
            }
            UseProfile(profile);
        }

        // A stable hash (64-bit FNV-1a), the same in every run, unlike string.GetHashCode.
        private static string MakePlayerId(string seed)
        {
            ulong hash = 14695981039346656037UL;
            foreach (char c in seed)
            {
                hash ^= c;
                hash *= 1099511628211UL;
            }
            return hash.ToString("x16");
        }
    }
}
