using System;

namespace MinatoHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("host");
            return 0;
        }
    }
}
