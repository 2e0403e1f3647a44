namespace TelteVio
{
    public partial class Survey
    {
    }
}
