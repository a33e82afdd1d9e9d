/*
 * Device activation state, read from the info response's state field.
 */
using System.Runtime.Serialization;

namespace Client.IssueArea.Enums
{
    public enum PlatformState
    {
        [EnumMember(Value = "Activated")]
        Activated,

        [EnumMember(Value = "Deactivated")]
        Deactivated,

    }
}
