namespace Portal.Resources
{
    /// <summary>Resources.PortalResource as the screens inside the Portal namespace name it.</summary>
    public class PortalResource : global::Resources.PortalResource
    {
    }
}
