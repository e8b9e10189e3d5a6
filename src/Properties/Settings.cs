namespace MP3JoinerExpert.Properties
{
	internal sealed partial class Settings
	{
		/// <summary>
		/// Mono's settings provider saves a string setting that was never assigned as empty rather
		/// than as its default, so each value is assigned once before the settings are saved.
		/// </summary>
		public override void Save()
		{
			foreach (global::System.Configuration.SettingsProperty property in this.Properties)
			{
				this[property.Name] = this[property.Name];
			}
			base.Save();
		}
	}
}
