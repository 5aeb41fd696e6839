/*
 * Wraps a native login SDK through P/Invoke. Init registers the credential string and two
 * callbacks, and the other wrappers then forward to the matching native exports. Each wrapper
 * turns a managed exception, such as a missing library or entry point, into -1 (or "-1" for the
 * status text) instead of letting it escape. When the SDK reports a successful login through the
 * login callback, the callback parses the JSON it receives and writes the token to the shared
 * output file through ObjDef.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Text;
using static getEvritraToken.ObjDef;

namespace getEvritraToken
{
    internal class CallDll
    {
        #region 登陆信息，从开放平台获取
        /// <summary>
        /// The fragments join into one JSON object that LYSDK_LidInit receives verbatim as its
        /// login info.
        /// </summary>
        public const string LoginString = "{\"appid\":\"YOUR_APP_ID\",\"mchId\":\"YOUR_MERCHANT_ID\"," +
                                          "\"key\":\"YOUR_PRIVATE_KEY\"}";
        #endregion

        private const string dllFileName = "LYSDK2.dll";

        /// <summary>
        /// Every import uses StdCall, and string parameters are marshalled with the default ANSI
        /// conversion.
        /// </summary>
        [DllImport(dllFileName, EntryPoint = "LYSDK_LidInit", CallingConvention = CallingConvention.StdCall)]
        private static extern int LYSDK_LidInit(string loginInfo, LYSDK_LOGIN_CALLBACK loginCallback, LYSDK_LOGOUT_CALLBACK logoutCallback);


        [DllImport(dllFileName, EntryPoint = "LYSDK_LidClose", CallingConvention = CallingConvention.StdCall)]
        private static extern int LYSDK_LidClose();


        /// <summary>
        /// The native side writes a JSON status string into the caller's StringBuilder, with bufLen
        /// giving the capacity the caller allocated.
        /// </summary>
        [DllImport(dllFileName, EntryPoint = "LYSDK_LidGetLoginStatus", CallingConvention = CallingConvention.StdCall)]
        private static extern int LYSDK_LidGetLoginStatus(StringBuilder sbInfo, int bufLen);


        [DllImport(dllFileName, EntryPoint = "LYSDK_LidLogin", CallingConvention = CallingConvention.StdCall)]
        private static extern int LYSDK_LidLogin(nint hwnd);


        [DllImport(dllFileName, EntryPoint = "LYSDK_LidLogout", CallingConvention = CallingConvention.StdCall)]
        private static extern int LYSDK_LidLogout();

        #region SDK回调函数定义
        // 登陆回调
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LYSDK_LOGIN_CALLBACK(string loginInfo);

        // 登出回调，只有触发隐式登出，此回调函数才会被触发
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LYSDK_LOGOUT_CALLBACK(Int32 errorCode);
        #endregion

        /// <summary>
        /// The delegates are held in fields so they stay reachable while native code keeps function
        /// pointers to them. A collected delegate would leave the SDK calling into a dead pointer.
        /// </summary>
        private LYSDK_LOGIN_CALLBACK loginCallback;
        private LYSDK_LOGOUT_CALLBACK logoutCallback;

        public CallDll()
        {
        }

        //初始化
        public int Init()
        {
            try
            {
                loginCallback = logincb;
                logoutCallback = logoutcb;
                // Program treats a return of 0 as success, and any other value skips every
                // requested action.
                return LYSDK_LidInit(LoginString, loginCallback, logoutCallback);
            }
            catch (Exception err)
            {
                Console.WriteLine("LidInit have exception " + err.Message, "Exception");
                // A missing DLL or entry point surfaces here as an exception on the first call, so
                // it also ends up as -1.
                return -1;
            }
        }

        //查看登陆状态
        public string GetLoginStatus()
        {
            try
            {
                Console.WriteLine("why?");
                int strLen = 1024;
                StringBuilder infoBuf = new StringBuilder(strLen);
                // The native return code is ignored, and whatever text the SDK placed in the
                // buffer is returned.
                LYSDK_LidGetLoginStatus(infoBuf, strLen);
                Console.WriteLine("why?why?");

                return infoBuf != null ? infoBuf.ToString() : null;
            }
            catch (Exception err)
            {
                Console.WriteLine("LidGetLoginStatus  have exception " + err.Message, "Exception");
                // "-1" is not a JSON object, so a caller that parses it, as Program's check does,
                // fails and records an error instead.
                return "-1";
            }
        }

        //调用登陆
        public int Login(nint hWndParent)
        {
            try
            {
                return LYSDK_LidLogin(hWndParent);
            }
            catch (Exception err)
            {
                Console.WriteLine("Login have exception " + err.Message, "Exception");
                return -1;
            }
        }

        //退出登陆
        public int Logout()
        {
            try
            {
                int result = LYSDK_LidLogout();
                Console.WriteLine("LYSDK_LidLogout result = " + result.ToString(), "LYSDK_LidLogout");
                return result;
            }
            catch (Exception err)
            {
                Console.WriteLine("LidLogout have exception " + err.Message, "Exception");
                return -1;
            }
        }

        //关闭
        public int Close()
        {
            try
            {
                int result = LYSDK_LidClose();
                Console.WriteLine("LYSDK_LidClose result = " + result.ToString(), "LYSDK_LidClose");
                return result;
            }
            catch (Exception err)
            {
                Console.WriteLine("LidLogout have exception " + err.Message, "Exception");
                return -1;
            }
        }

        // SDK回调函数，由SDK调用，业务侧不要在此函数内阻塞处理
        internal static void logincb(string loginInfo)
        {
            try
            {
                // The code expects the form {"loginInfo":{"loginstatus":true,"token":"..."}}. A
                // parse error or a missing loginInfo node throws and is swallowed below.
                JObject jsonObj = JObject.Parse(loginInfo);

                bool loginStatus = (bool)jsonObj["loginInfo"]["loginstatus"];
                string token = (string)jsonObj["loginInfo"]["token"];

                // Only a successful login is written, so a false status leaves any existing file
                // as it was.
                if (loginStatus)
                {
                    Output output = new Output
                    {
                        status = "OK",
                        loginStatus = loginStatus,
                        token = token,
                        message = "OK"
                    };

                    Output2File(output);
                }
            }
            catch (Exception)
            {
                // Exceptions, including a failed file write, are swallowed so that none propagates
                // back into the native caller.
                return;
            }

        }

        // SDK回调函数，由SDK调用，业务侧不要在此函数内阻塞处理
        internal static void logoutcb(Int32 errorCode)
        {

        }
    }
}
