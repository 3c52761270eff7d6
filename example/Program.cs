// Runs the tokens given on the command line and prints a report after each; see README.md.
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new Host(Console.WriteLine);
            foreach (var token in args) host.Play(token);
        }
    }
}
