namespace Bentley.APModeling.Info
{
	// what the key-ins do beyond opening dialogs and starting tools
	internal static class APModelingInfoHandler
	{
		// reloads the info dialog from the active model
		public static void Refresh(string keyin)
		{
			// Nothing happens unless the info dialog already exists; this never creates it.
			if (InfoDialog.HasInstance)
				InfoDialog.Instance.Reload();
		}
	}
}
