/*
 * Starts a generic host with console Serilog logging, rooted at the executable's folder, running
 * the Worker hosted service.
 */
using Serilog;

Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

// With the content root set to the executable's folder, appsettings files are found there whatever
// the working directory is.
var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Services.AddSerilog();
builder.Services.AddHostedService<Worker>();
builder.Build().Run();
