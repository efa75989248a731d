using System;

namespace ghgl.PlatformGL
{
    /// <summary>
    /// This is a way to avoid writing this for every native method:
    /// <code>
    /// private _Type_ Get_nativegl_method() =>
    ///   _Type_(this.GetProc<gl.PFN_NATIVE_METHOD>()(...params...))
    /// </code>
    /// instead, overloads are generated for all the methods we need
    /// </summary>
    internal interface IPlatformGetProc
    {
        /// <summary>
        /// Returns the native function pointer for delegate type T. The caller casts the result to
        /// T.
        /// </summary>
        Delegate GetProc<T>();
    }

}
