/*
 * Runs as a command-line tool that initializes the SDK and then performs the action named by its
 * first argument: logout, login or checkLogin. With no argument, it checks the status and opens
 * the login window only when not logged in. Every outcome is reported through the JSON file
 * written by ObjDef rather than through an exit code.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using static getEvritraToken.ObjDef;

namespace getEvritraToken
{
    internal static class Program
    {
        public delegate void ShowLogin();
        public delegate Output CheckLogin();

        [STAThread]
        static void Main(string[] args)
        {
            // 初始化
            CallDll callDll = new CallDll();
            int ret = callDll.Init();

            //显示登陆框
            ShowLogin showLogin = () =>
            {
                Form1 form = new Form1();
                form.StartPosition = FormStartPosition.CenterScreen;
                // The form is fully transparent, and Application.Run blocks until it closes, which
                // keeps the process and the SDK login callback alive in the meantime.
                form.Opacity = 0;
                Application.Run(form);
            };

            //比对是否登陆成功
            CheckLogin checkLogin = () =>
            {
                string loginInfo = callDll.GetLoginStatus();

                try
                {
                    // Any failure, including the "-1" text GetLoginStatus returns after an
                    // exception, lands in the catch and is written as an Error result.
                    JObject jsonObj = JObject.Parse(loginInfo);

                    bool loginStatus = (bool)jsonObj["loginInfo"]["loginstatus"];
                    string token = (string)jsonObj["loginInfo"]["token"];

                    Console.WriteLine("Login status: " + loginStatus.ToString());
                    Console.WriteLine("Token: " + token);

                    Output output = new Output
                    {
                        status = "OK",
                        loginStatus = loginStatus,
                        token = token,
                        message = "OK"
                    };

                    // The result is written even when loginStatus is false, with status still
                    // "OK".
                    Output2File(output);
                    return output;
                }
                catch (Exception err)
                {
                    Output error = new Output
                    {
                        status = "Error",
                        message = err.Message,
                        loginStatus = false,
                        token = ""
                    };

                    Output2File(error);
                    return error;
                }
            };

            if (0 == ret)
            {
                // An unrecognized first argument matches no branch and exits without writing
                // anything.
                if (args.Length > 0)
                {
                    string action = args[0];

                    if (action == "logout") //调用退出登陆
                    {
                        callDll.Logout();
                        // The file is deleted whatever Logout returned.
                        RemoveFile();
                    }
                    else if (action == "login") // 调用登陆，呼出登陆视窗
                    {
                        showLogin();
                    }
                    else if (action == "checkLogin")// 查询登陆状态
                    {
                        checkLogin();
                    }
                }
                else
                {
                    Output retVal = checkLogin();

                    if (!retVal.loginStatus)
                    {
                        showLogin();
                    }
                }
            }
            else
            {
                // loginStatus keeps its default of false and token stays null, so readers see a
                // not-logged-in result.
                Output error = new Output
                {
                    status = "Error",
                    message = "Initialization failed"
                };

                Output2File(error);
            }
        }
    }
}
