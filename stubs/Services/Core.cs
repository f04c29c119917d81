// Stand-in for Unity Gaming Services (Unity.Services.Core: initialization): not the real library.
using System.Threading.Tasks;
using Unity.Services.Authentication;
using UnityEngine;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initialized
    }

    public class InitializationOptions
    {
        internal string Profile;

        // An extension method in the real API; here a plain method on the options.
        public InitializationOptions SetProfile(string profile)
        {
            Profile = profile;
            return this;
        }
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        static UnityServices()
        {
            Engine.Resetting += () => State = ServicesInitializationState.Uninitialized;
        }

        // The first call initializes and picks the sign-in profile; later calls change nothing.
        public static Task InitializeAsync(InitializationOptions options)
        {
            if (State != ServicesInitializationState.Initialized)
            {
                AuthenticationService.Instance.UseProfile(options?.Profile);
                State = ServicesInitializationState.Initialized;
            }
            return Task.CompletedTask;
        }
    }
}
