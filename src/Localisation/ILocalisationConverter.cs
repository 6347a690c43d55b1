namespace Lanvivia.Localisation
{
	/// <summary>
	/// Turns a localisation key into the text for the current language.
	/// </summary>
	public interface ILocalisationConverter
	{
		string ConvertLocalisationText(string key);
	}
}
