using System.Runtime.CompilerServices;

namespace Common.Annotations
{
  public enum AssertionConditionType
  {
    /// <summary>
    ///   Indicates that the marked parameter should be evaluated to true.
    /// </summary>
    IS_TRUE = 0,

    /// <summary>
    ///   Indicates that the marked parameter should be evaluated to false.
    /// </summary>
    IS_FALSE = 1,

    /// <summary>
    ///   Indicates that the marked parameter should be evaluated to null value.
    /// </summary>
    IS_NULL = 2,

    /// <summary>
    ///   Indicates that the marked parameter should be evaluated to not null value.
    /// </summary>
    IS_NOT_NULL = 3,
  }

  [System.Flags]
  public enum CollectionAccessType
  {
    None = 0,

    Read = 1,

    ModifyExistingContent = 2,

    UpdatedContent = 6,
  }
}
