// Stands in for the Android launcher: starts the app's MainLauncher activity on a fresh main looper,
// then reads typed screen commands from stdin (one a line) and prints the screen after each.
using System;
using System.Reflection;
using System.Threading;
using Headless;

var main = Phone.Launch(Assembly.Load("PelraVel.Droid"));
var input = new Thread(() =>
{
    Console.WriteLine(Screen.Do("show"));
    string line;
    while (main.Running && (line = Console.ReadLine()) != null)
    {
        Console.WriteLine("> " + line);
        Console.WriteLine(Screen.Do(line));
    }
    main.Quit();
})
{ IsBackground = true };
input.Start();
main.Run();
input.Join(2000);
