/*
 * Reads a member by name at run time through the C# runtime binder, the same call-site mechanism
 * that dynamic member access uses. Any failure, including a missing member or a null target,
 * yields null, and GetPropertyString turns null into an empty string.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace StudioMobile.Helpers
{
    public static class ObjectExtensions
    {
        public static object GetProperty(this object target, string name)
        {
            try
            {
                // Use the new C#4 "dynamic" via a CallSite...
                var csb = Binder.GetMember(CSharpBinderFlags.None, name, target.GetType(), new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) });
                var getter = CallSite<Func<CallSite, object, object>>.Create(csb);
                return getter.Target(getter, target);
            }
            catch { }
            return null;
        }

        public static string GetPropertyString(this object target, string name)
        {
            object objProp = GetProperty(target, name);

            if (objProp != null)
            {
                return objProp.ToString();
            }
            else
            {
                return "";
            }
        }
    }
}
