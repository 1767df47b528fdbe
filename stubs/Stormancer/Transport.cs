// Stand-in for the Stormancer client's network layer (stand-in only, not the SDK's API): an in-process
// "wire" between the client (ClientProvider, Scene) and a server stand-in registered under an endpoint
// string. Arguments, results and server messages are deep-copied on the way (as serialization would),
// so client and server never share objects.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Stormancer
{
    /// <summary>Stand-in only: what a server stand-in implements to be reached by ClientProvider.</summary>
    public interface IServerStandIn
    {
        /// <summary>A client connected; the server keeps the link to send it messages.</summary>
        void OnConnected(ClientLink client);
        /// <summary>The client closed its connection (or it was cut).</summary>
        void OnDisconnected(long clientId);
        /// <summary>A remote call from a client on a scene. A faulted task is a failed call.</summary>
        Task<object> Rpc(long clientId, string sceneId, string route, object[] args);
    }

    /// <summary>Stand-in only: one client's connection as the server sees it.</summary>
    public class ClientLink
    {
        private readonly Connection connection;

        internal ClientLink(Connection connection)
        {
            this.connection = connection;
        }

        public long ClientId { get { return connection.Id; } }

        /// <summary>Sends a message to the client's handler for the route; the task is the client's answer.</summary>
        public Task<object> Send(string route, object arg)
        {
            return connection.Receive(route, Wire.Copy(arg));
        }
    }

    /// <summary>Stand-in only: the server stand-ins of this process, by endpoint ("127.0.0.1:8080").</summary>
    public static class ServerStandIns
    {
        private static readonly Dictionary<string, IServerStandIn> servers = new Dictionary<string, IServerStandIn>();

        public static void Register(string endpoint, IServerStandIn server)
        {
            lock (servers) servers[endpoint] = server;
        }

        public static IServerStandIn Find(string endpoint)
        {
            lock (servers) return servers.TryGetValue(endpoint ?? "", out var server) ? server : null;
        }
    }

    /// <summary>Stand-in only: the copy a round trip through serialization makes.</summary>
    public static class Wire
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static object Copy(object value)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            Type type = value.GetType();
            return JsonSerializer.Deserialize(JsonSerializer.Serialize(value, type, options), type, options);
        }

        public static T Convert<T>(object value)
        {
            if (value == null || value is T)
            {
                return (T)value;
            }
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }

    /// <summary>Stand-in only: the client's connection to a server stand-in.</summary>
    internal class Connection
    {
        public readonly long Id;
        public readonly IServerStandIn Server;
        public bool Open = true;
        public readonly Dictionary<string, Scene> Scenes = new Dictionary<string, Scene>();
        public readonly Dictionary<string, Func<object, Task<object>>> Routes = new Dictionary<string, Func<object, Task<object>>>();

        public Connection(long id, IServerStandIn server)
        {
            Id = id;
            Server = server;
        }

        public Task<object> Receive(string route, object arg)
        {
            Func<object, Task<object>> handler;
            lock (Routes)
            {
                if (!Open || !Routes.TryGetValue(route, out handler))
                {
                    return Task.FromException<object>(new InvalidOperationException("No client handler for route " + route));
                }
            }
            try
            {
                return handler(arg) ?? Task.FromResult<object>(null);
            }
            catch (Exception e)
            {
                return Task.FromException<object>(e);
            }
        }
    }

    /// <summary>
    /// Stands in for a Stormancer scene: the place services live on. Rpc calls reach the server stand-in;
    /// AddRoute receives the server's messages.
    /// </summary>
    public class Scene
    {
        internal Scene(string id, Connection connection)
        {
            Id = id;
            Connection = connection;
        }

        public string Id { get; private set; }
        internal Connection Connection { get; private set; }
        internal readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public bool Connected { get { return Connection.Open; } }

        public Task<T> Rpc<T>(string route, params object[] args)
        {
            if (!Connection.Open)
            {
                return Task.FromException<T>(new InvalidOperationException("The client is disconnected."));
            }
            Task<object> call;
            try
            {
                object[] sent = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    sent[i] = Wire.Copy(args[i]);
                }
                call = Connection.Server.Rpc(Connection.Id, Id, route, sent);
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
            return call.ContinueWith(t => Wire.Convert<T>(Wire.Copy(t.GetAwaiter().GetResult())), TaskContinuationOptions.ExecuteSynchronously);
        }

        public Task Rpc(string route, params object[] args)
        {
            return Rpc<object>(route, args);
        }

        /// <summary>Handles the server's messages on a route (one handler per route and client).</summary>
        public void AddRoute(string route, Func<object, Task<object>> handler)
        {
            lock (Connection.Routes) Connection.Routes[route] = handler;
        }

        public void AddRoute(string route, Action<object> handler)
        {
            AddRoute(route, arg => { handler(arg); return Task.FromResult<object>(null); });
        }
    }
}
