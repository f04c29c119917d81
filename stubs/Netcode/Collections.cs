// Stand-in for Unity Collections (FixedString64Bytes): not the real library.
namespace Unity.Collections
{
    /// <summary>Only here so that `using Unity.Collections;` compiles: src names no type of it.</summary>
    public struct FixedString64Bytes
    {
    }
}
