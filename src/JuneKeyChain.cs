/// <summary>
/// Keeps key-chain values in LocalStorage: strings are written and saved at once, read back by key,
/// and the accessibility setter stores a bool there.
/// </summary>
public class JuneKeyChain 
{
		public JuneKeyChain () {}


		public static bool IsKeyChainAccessible
		{
				get
				{
						return false;
				}
				set
				{
						LocalStorage.Instance.SetBool(LocalStorageKeys.IS_KEY_CHAIN_ACCESSIBLE, value);
				}
		}


		public static void SetStringInKeyChain(string key, string value){
				LocalStorage.Instance.SetString(key, value);
				LocalStorage.Instance.Save();
		}

		public static string GetStringFromKeyChain(string key){
			return  LocalStorage.Instance.GetString(key);
		}
}
