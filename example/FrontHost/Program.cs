using System;
using Resto.Front.Api;

namespace FrontHost
{
    /// <summary>
    /// The example: the plug-in loaded on the plain front, driven by typed commands until quit.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var front = new Front();
            using (var host = new PluginHost(front))
            {
                front.Output.WriteLine("Commands: " + PluginHost.Commands);
                string command;
                while ((command = front.Input.ReadLine()) != null && command.Trim() != "quit")
                {
                    try
                    {
                        host.Execute(command);
                    }
                    catch (Exception ex)
                    {
                        front.ShowErrorPopup($"{ex.GetType().Name}: {ex.Message}");
                    }
                }
            }
        }
    }
}
