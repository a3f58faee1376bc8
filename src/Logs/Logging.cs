namespace RentaVik.Logs;

/// <summary>
/// The app's log: every entry goes to the console.
/// </summary>
public static class Logging
{
    public static Task LogException(Exception ex, string className, string methodName)
    {
        Console.WriteLine($"[{className}.{methodName}] {ex.GetType().Name}: {ex.Message}");
        return Task.CompletedTask;
    }

    public static void LogsInterface(string message)
    {
        Console.WriteLine(message);
    }
}
