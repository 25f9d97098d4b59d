using System.Runtime.InteropServices;
using UnityEngine;

namespace SparkCore
{
public class CPushNotification
{
	#if UNITY_ANDROID && !UNITY_EDITOR
	#else
	private const string m_ExternalFileName = "ngserv";
	#endif

	#if UNITY_ANDROID && !UNITY_EDITOR
	static void NGS_Init(int gameId)
	{
	}

	static void NGS_Destory()
	{
	}

	static bool PushNotification_IsEnabled()
	{
		return false;
	}

	public static string PushNotification_GetPayLoad()
	{
		return null;
	}

	public static void PushNotification_ToggleEnable(bool enable)
	{
	}
	#else
	[DllImport(m_ExternalFileName)]
	static extern void NGS_Init(int gameId);

	[DllImport(m_ExternalFileName)]
	static extern void NGS_Destory();

	[DllImport(m_ExternalFileName)]
	static extern bool PushNotification_IsEnabled();
	
	[DllImport(m_ExternalFileName)]
	public static extern string PushNotification_GetPayLoad();
	
	[DllImport(m_ExternalFileName)]
	public static extern void PushNotification_ToggleEnable(bool enable);
	#endif

	public static void Init()
	{
		NGS_Init(-1);
	}
	
	public static void Destory()
	{
		NGS_Destory();
	}
	
	public static bool IsEnabled()
	{
		return PushNotification_IsEnabled();
	}

	public static void ToggleEnable(bool enable)
	{
		PushNotification_ToggleEnable(enable);
	}

	#if UNITY_ANDROID
	public static string GetAPID()
	{
		string apid = null;
		
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.zenmetor.android.ZenmetorEmbeddedPush"))
		{
			if(pluginClass != null)
			{
				apid = pluginClass.CallStatic<string>("getUserAPID");
			}
		}
		
		return apid == null ? string.Empty : apid;
	}
	#endif
	
}
}
