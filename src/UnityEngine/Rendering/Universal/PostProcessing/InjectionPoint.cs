using System;
using UnityEngine.Serialization;

namespace UnityEngine.Rendering.Universal.PostProcessing
{
    /// <summary>
    /// Describes at which point in the camera rendering a post-processing effect is going to be injected.
    /// </summary>
    [Flags]
    public enum InjectionPoint
    {
        /// <summary>
        /// The post-processing effect is run after opaque objects and the sky have been rendered.
        /// </summary>
        AfterOpaqueAndSky = 1 << 0,

        /// <summary>
        /// The post-processing effect is run along other built-in post-processing effects.
        /// </summary>
        BeforePostProcess = 1 << 1,

        /// <summary>
        /// The post-processing effect is run after other built-in post-processing effects have ran. It is run when post-processing is disabled.
        /// </summary>
        AfterPostProcess = 1 << 2
    }
}
