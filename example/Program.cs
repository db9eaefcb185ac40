using System;
using System.Linq;
using DraneTor;
using Newtonsoft.Json;

// example <ApiType> <method> [args...]: creates the connector as a caller does, sets the keys from
// EXCHANGE_SECRET, EXCHANGE_KEY and EXCHANGE_EXTEND, calls the method and prints its result as JSON.
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: example <ApiType> <method> [args...]");
    return 2;
}
var api = new ServerRestApi(args[0]);
var secret = Environment.GetEnvironmentVariable("EXCHANGE_SECRET");
var key = Environment.GetEnvironmentVariable("EXCHANGE_KEY");
if (!string.IsNullOrEmpty(secret) && !string.IsNullOrEmpty(key))
    api.SetKey(secret, key, Environment.GetEnvironmentVariable("EXCHANGE_EXTEND") ?? "");

var callArgs = args.Skip(2).ToArray();
// ServerRestApi forwards every call but orderlist, which is made on its connector.
object target = args[1] == "orderlist" ? api.manager : api;
var method = target.GetType().GetMethods()
    .FirstOrDefault(m => m.Name == args[1] && m.GetParameters().Length == callArgs.Length);
if (method == null)
{
    Console.Error.WriteLine($"no method {args[1]} taking {callArgs.Length} arguments");
    return 2;
}
var result = method.Invoke(target, callArgs);
Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
return 0;
