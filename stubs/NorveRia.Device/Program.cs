// Stand-in for the phone (see Phone.cs): shows the app's current page as text and reads commands.
using NorveRia.Device;

var phone = Phone.Start();
Console.WriteLine(phone.Settle());
Console.WriteLine("Commands: type N text | tap N | back | quit");
while (Console.ReadLine() is { } line)
{
    var words = line.Trim().Split(' ', 3);
    try
    {
        // While a prompt waits, the next line, even a command, is its answer; an empty line
        // cancels.
        if (phone.Prompt is not null) phone.Answer(line);
        else if (words[0] == "quit") break;
        else if (words[0] == "back") await phone.Back();
        else if (words is ["tap", var n] && int.TryParse(n, out var tap)) phone.Tap(tap);
        else if (words is ["type", var m, ..] && int.TryParse(m, out var entry)) phone.Type(entry, words.Length > 2 ? words[2] : "");
        else
        {
            Console.WriteLine("Commands: type N text | tap N | back | quit");
            continue;
        }
    }
    catch (Exception ex) when (ex is ArgumentOutOfRangeException or InvalidOperationException or InvalidCastException)
    {
        Console.WriteLine(ex.Message);
        continue;
    }
    Console.WriteLine(phone.Settle());
}
