/*
 * Loads a form that hands its window handle to CallDll's Login, then closes as soon as Login
 * returns.
 */
using System;
using System.Windows.Forms;

namespace getEvritraToken
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            Load += Form1_Load;
        }

        // 登陆视窗的父窗口：加载后调用登陆，登陆返回后关闭，结果由SDK回调写入
        private void Form1_Load(object sender, EventArgs e)
        {
            new CallDll().Login(Handle);
            Close();
        }
    }
}
