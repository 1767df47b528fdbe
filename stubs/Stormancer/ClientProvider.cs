// Stand-in for the Stormancer Unity glue in the global namespace: ClientProvider (the one client of the
// game) and the Task-as-coroutine helper. The client reaches the server stand-in registered under
// ClientProvider.ServerEndpoint (see Transport.cs); nothing goes over a socket.
using System;
using System.Collections;
using System.Threading.Tasks;
using Stormancer;

public static class ClientProvider
{
    private static readonly object sync = new object();
    private static Connection connection;
    private static long lastClientId;

    /// <summary>Setting (stand-in only): the endpoint of the server stand-in to connect to.</summary>
    public static string ServerEndpoint = "127.0.0.1:8080";

    /// <summary>The id the server gave this client at its last connection.</summary>
    public static long ClientId { get; private set; }

    /// <summary>Raised on the main thread when the connection is lost (not on CloseClient).</summary>
    public static event Action<string> OnDisconnected;

    /// <summary>Connects if needed and builds the service T on the scene (one T per scene).</summary>
    public static Task<T> GetService<T>(string sceneId)
    {
        try
        {
            Scene scene = GetScene(sceneId);
            lock (scene.Services)
            {
                if (!scene.Services.TryGetValue(typeof(T), out object service))
                {
                    service = Activator.CreateInstance(typeof(T), scene);
                    scene.Services[typeof(T)] = service;
                }
                return Task.FromResult((T)service);
            }
        }
        catch (Exception e)
        {
            return Task.FromException<T>(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
        }
    }

    private static Scene GetScene(string sceneId)
    {
        lock (sync)
        {
            if (connection == null || !connection.Open)
            {
                IServerStandIn server = ServerStandIns.Find(ServerEndpoint);
                if (server == null)
                {
                    throw new InvalidOperationException("Could not reach the server at " + ServerEndpoint);
                }
                connection = new Connection(++lastClientId, server);
                ClientId = connection.Id;
                server.OnConnected(new ClientLink(connection));
            }
            if (!connection.Scenes.TryGetValue(sceneId, out Scene scene))
            {
                scene = new Scene(sceneId, connection);
                connection.Scenes[sceneId] = scene;
            }
            return scene;
        }
    }

    /// <summary>Closes the connection on purpose; OnDisconnected is not raised.</summary>
    public static void CloseClient()
    {
        Connection closed;
        lock (sync)
        {
            closed = connection;
            connection = null;
            if (closed == null || !closed.Open)
            {
                return;
            }
            closed.Open = false;
        }
        closed.Server.OnDisconnected(closed.Id);
    }

    /// <summary>Stand-in only: cuts the connection as a network failure would (OnDisconnected is raised).</summary>
    public static void CutConnection(string reason = "Connection lost")
    {
        Connection current;
        lock (sync) current = connection;
        if (current != null)
        {
            Lost(current, reason);
        }
    }

    internal static void Lost(Connection lost, string reason)
    {
        lock (sync)
        {
            if (!lost.Open)
            {
                return;
            }
            lost.Open = false;
            if (connection == lost)
            {
                connection = null;
            }
        }
        lost.Server.OnDisconnected(lost.Id);
        MainThread.Post(() =>
        {
            var handler = OnDisconnected;
            if (handler != null) handler(reason);
        });
    }
}

public static class TaskCoroutineExtensions
{
    /// <summary>A coroutine step that waits, one frame at a time, until the task has ended (any way).</summary>
    public static IEnumerator AsCouroutine(this Task task)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }
    }
}
