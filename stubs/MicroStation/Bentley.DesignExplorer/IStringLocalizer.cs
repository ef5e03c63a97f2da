// Stand-in for Bentley.DesignExplorer.IStringLocalizer: gives the text of a label key.
namespace Bentley.DesignExplorer
{
    public interface IStringLocalizer
    {
        string GetLocalizedString(string key);
    }
}
