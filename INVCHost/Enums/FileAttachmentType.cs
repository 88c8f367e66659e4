/*
 * Three attachment kinds. None is 0 and so is the default value.
 */
namespace INVCHost.Enums
{
    public enum AttachmentType
    {
        None,
        Attachment,
        LinkedResource
    }
}
