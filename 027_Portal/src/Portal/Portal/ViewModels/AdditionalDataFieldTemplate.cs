namespace Portal.ViewModels
{
    public class AdditionalDataFieldTemplate
    {
    }
}
