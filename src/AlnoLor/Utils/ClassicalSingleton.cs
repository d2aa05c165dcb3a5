/*
 * Gives one lazily created instance of T, built with T's parameterless constructor on the first
 * access to Instance.
 */
using UnityEngine;

namespace AlnoLor.Utils
{
    /// <summary>
    /// 用c#写的标准的单体,继承后写自己的逻辑，保持构造函数私有（如果继承类的构造函数为私有会出错，因为父类会使用new函数调用构造函数,故建议保持继承类构造函数为public)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ClassicalSingleton<T> where T : new()
    {
        protected static T mInstance;
        public static T Instance
        {
            get
            {
                // Because mInstance is protected, a subclass can set it to null, and the next
                // access then builds a fresh instance.
                if (mInstance == null)
                {
                    mInstance = new T();
                }
                return mInstance;
            }
        }
    }
}
