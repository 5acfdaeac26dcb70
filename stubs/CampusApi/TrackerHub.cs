// Stand-in for the Campus API V2 server: the SignalR classroom test tracker at /api/v2/test_tracker, as the app's
// ClassroomTrackerClient uses it. In: "StudentAppMessage" (TrackerRequest) and "Ping". Out: "StudentJoinResponse",
// "Pong", "Error" ({error:{message,code}}).
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

namespace CampusApi;

public class TrackerHub(Store store) : Hub
{
    const int RequestJoin = 51;

    Caller Caller => Context.Items.TryGetValue(Api.CallerKey, out var c) ? (Caller)c : null;

    public override Task OnConnectedAsync()
    {
        // The path's middleware checked the role token of the connecting request.
        var caller = Context.GetHttpContext()?.Items[Api.CallerKey] as Caller;
        if (caller?.RoleId == null) { Context.Abort(); return Task.CompletedTask; }
        Context.Items[Api.CallerKey] = caller;
        Console.WriteLine($"[tracker] connected {Context.ConnectionId} role {caller.RoleId}");
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        Console.WriteLine($"[tracker] disconnected {Context.ConnectionId}{(exception == null ? "" : ": " + exception.Message)}");
        return base.OnDisconnectedAsync(exception);
    }

    public async Task StudentAppMessage(TrackerRequest request)
    {
        var roleId = Caller.RoleId.Value;
        if (request == null || request.TestId == Guid.Empty)
        {
            await Clients.Caller.SendAsync("Error", new { error = new ErrorBody("testId is missing", Codes.FieldMissing) });
            return;
        }
        if (!string.IsNullOrEmpty(request.Metadata))
        {
            try { using var _ = JsonDocument.Parse(request.Metadata); }
            catch (JsonException)
            {
                await Clients.Caller.SendAsync("Error", new { error = new ErrorBody("metadata is not JSON", Codes.ValidationFailed) });
                return;
            }
        }
        store.Track(roleId, request);
        Console.WriteLine($"[tracker] role {roleId} test {request.TestId} event {request.EventType} {request.Metadata}");
        if (request.EventType != RequestJoin) return;

        var (join, wait, error) = store.Join(roleId, request.TestId);
        if (error != null) await Clients.Caller.SendAsync("Error", new { error });
        else await Clients.Caller.SendAsync("StudentJoinResponse", new { eventType = join, joinAvailableIn = wait });
    }

    public Task Ping() => Clients.Caller.SendAsync("Pong");
}
