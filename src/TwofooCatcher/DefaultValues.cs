namespace TwofooCatcher
{
	public static class DefaultValues
	{
		public const string AppName						= "Twofoo Catcher";
		public const string AppVersion					= "1.0.0";

		public const string SaveToFolderName			= "Twofoo";

		public const string CopyrightTextLine_1			= "Copyright © 2015 Telsaza Networks";
		public const string CopyrightTextLine_2			= "All rights reserved. | http://appmaker.example";

		public const string FeedbackEmailUrl			= "mailto:feedback@appmaker.example";
		public const string PrivacyPolicyUrl			= "http://appmaker.example/privacy-statement";
		public const string AppHomepageUrl				= "http://appmaker.example/fil3tr33#catcher";
		/// <summary>
		/// The help panel's click handlers hand this and the next address to the shell.
		/// </summary>
		public const string WinPhoneAppsUrl				= "http://www.windowsphone.com/en-US/store/publishers?publisherId=Telsaza%2BNetworks";
		public const string TwofooSearchStorePageUrl	= "http://apps.microsoft.com/windows/app/twofoo-search/af7e6b1a-21ac-465a-8752-d12073d0aecd";
	}
}
