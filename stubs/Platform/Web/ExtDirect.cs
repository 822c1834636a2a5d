// Stand-in for the Ext.Direct server library (namespace Ext.Direct): the attributes that mark a provider's
// remote class and methods, and the router. The router takes the browser's JSON post, one call
// {"action","method","data":[...],"type":"rpc","tid"} or an array of them, calls the [DirectMethod] of
// that name on the provider with the data as its arguments and answers {"type":"rpc","tid","action",
// "method","result"} for each (an exception as {"type":"exception","tid","message","where"}). Api writes
// the remoting descriptor the browser loads to learn the actions and methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;

namespace Ext.Direct
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DirectActionAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class DirectMethodAttribute : Attribute { }

    public static class DirectRouter
    {
        private static IEnumerable<MethodInfo> DirectMethods(Type type)
        {
            return type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.IsDefined(typeof(DirectMethodAttribute), true));
        }

        /// <summary>Answers the posted call or batch of calls with the results of the provider's methods.</summary>
        public static string Route(object provider, string body)
        {
            var json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            object posted = json.DeserializeObject(body);
            var batch = posted as object[];
            if (batch != null)
                return json.Serialize(batch.Select(call => Call(provider, call as Dictionary<string, object>)).ToArray());
            return json.Serialize(Call(provider, posted as Dictionary<string, object>));
        }

        private static Dictionary<string, object> Call(object provider, Dictionary<string, object> call)
        {
            var answer = new Dictionary<string, object>();
            object tid = null, action = null, method = null;
            if (call != null)
            {
                call.TryGetValue("tid", out tid);
                call.TryGetValue("action", out action);
                call.TryGetValue("method", out method);
            }
            answer["tid"] = tid;
            answer["action"] = action;
            answer["method"] = method;
            try
            {
                Type type = provider.GetType();
                if (call == null || !type.IsDefined(typeof(DirectActionAttribute), true) || !string.Equals(Convert.ToString(action), type.Name))
                    throw new InvalidOperationException("No Ext.Direct action " + action);
                object data;
                call.TryGetValue("data", out data);
                object[] args = data == null ? new object[0] : data as object[] ?? new[] { data };
                MethodInfo target = DirectMethods(type).FirstOrDefault(m => m.Name == Convert.ToString(method) && m.GetParameters().Length == args.Length);
                if (target == null)
                    throw new InvalidOperationException(string.Format("No Ext.Direct method {0}.{1} taking {2} argument(s)", action, method, args.Length));
                ParameterInfo[] parameters = target.GetParameters();
                for (int i = 0; i < args.Length; i++)
                    args[i] = args[i] == null || parameters[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], parameters[i].ParameterType);
                answer["result"] = target.Invoke(provider, args);
                answer["type"] = "rpc";
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                answer["type"] = "exception";
                answer["message"] = inner.Message;
                answer["where"] = inner.StackTrace;
            }
            return answer;
        }

        /// <summary>The remoting descriptor: "NAME = {url, type, namespace, actions}" for the provider at url.</summary>
        public static string Api(object provider, string url, string providerName, string ns)
        {
            Type type = provider.GetType();
            var descriptor = new Dictionary<string, object> { { "url", url }, { "type", "remoting" } };
            if (!string.IsNullOrEmpty(ns))
                descriptor["namespace"] = ns;
            descriptor["actions"] = new Dictionary<string, object>
            {
                { type.Name, DirectMethods(type).Select(m => new Dictionary<string, object> { { "name", m.Name }, { "len", m.GetParameters().Length } }).ToArray() },
            };
            return providerName + " = " + new JavaScriptSerializer().Serialize(descriptor) + ";";
        }
    }
}
