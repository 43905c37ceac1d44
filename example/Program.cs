/*
 * Prints the machine's model category and whether it supports the optimizer, both read through
 * HardwareCheck.
 */
using System;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine(@"Model: " + HardwareCheck.HardwareCheck.Model);
            Console.WriteLine(@"Supports Torritix Optimizer: " + HardwareCheck.HardwareCheck.IsSupportTorritixOptimizer());
        }
    }
}
