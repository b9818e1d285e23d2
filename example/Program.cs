/*
 * Hosts the plug-in from a console: fakes the host terminal and restaurant, creates EntryPoint,
 * and disposes it after Enter.
 */
using System;
using Plugin;
using Resto.Front.Api;

PluginContext.Operations = new OperationService
{
    Terminal = new Terminal { Name = Environment.MachineName },
    Restaurant = new Restaurant { CompanyName = string.Join(" ", args) }
};
using (new EntryPoint())
{
    Console.ReadLine();
}
