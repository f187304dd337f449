// The start: `dotnet run --project player`, then one command a line (see README.md). End of input quits.
using System;
using System.Text;

Console.OutputEncoding = Encoding.UTF8;
Host host = new Host("playerprefs.txt");
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.Write(host.Run(line));
}
