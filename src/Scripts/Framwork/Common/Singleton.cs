/*
 * Plain singleton created on first use: Instance calls Create when empty, and Create builds T with
 * Activator, allowing non-public constructors. Calling Create again replaces the instance, while
 * earlier references keep the old object.
 */
using System;

namespace Hawk
{
    /// <summary>
    /// 普通单例: 首次访问时创建, 可调用非公开的构造函数
    /// </summary>
    public class Singleton<T> where T : class
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    Create();
                }
                return instance;
            }
        }

        /// <summary>
        /// 创建(或重新创建)实例
        /// </summary>
        public static void Create()
        {
            instance = (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
