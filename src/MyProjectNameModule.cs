/*
 * Builds the application's module setup. It merges three optional JSON files into the host
 * configuration and binds sections of the result to option classes. It also registers object
 * mapping, embedded files, localization, windows and view models with the container.
 * ConfigureServices calls ConfigureOptionsFiles first, so later configuration lookups in it read
 * the merged configuration.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Localization;
using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.UC;
using DraveLia.MyProjectName.Progress;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.Uare;
using Volo.Abp.Autofac;
using Volo.Abp.AutoMapper;
using Volo.Abp.Localization;
using Volo.Abp.Localization.ExceptionHandling;
using Volo.Abp.Modularity;
using Volo.Abp.VirtualFileSystem;

namespace DraveLia.MyProjectName
{
    [DependsOn(
        typeof(AbpAutofacModule),
        typeof(AbpAutoMapperModule),
        typeof(AbpLocalizationModule)
    )]
    public class MyProjectNameModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            //尝试加入加载就配置文件对象
            ConfigureOptionsFiles(context);
            // This must come after ConfigureOptionsFiles; fetched earlier, it would be the
            // original configuration without the keys from the extra JSON files.
            var configuration = context.Services.GetConfiguration();
            Configure<Option7Shifts>(options =>
            {
                // The options lambdas run when the options are first resolved, so they read this
                // captured configuration at that time.
                configuration.Bind(Option7Shifts.Position, options);
            });

            Configure<OptionObteza>(options =>
            {
                configuration.Bind(OptionObteza.Position, options);
            });

            Configure<FastReportOptions>(options =>
            {
                // The section name is a literal here, while the two option classes above supply
                // their own section key.
                configuration.Bind("FastReportOptions", options);
            });

            context.Services.AddAutoMapperObjectMapper<MyProjectNameModule>();
            Configure<AbpAutoMapperOptions>(options =>
            {
                // validate: false skips checking the mapping configuration for unmapped
                // destination members when maps are added.
                options.AddMaps<MyProjectNameModule>(validate: false);
            });

            Configure<AbpVirtualFileSystemOptions>(options =>
            {
                // Adds this assembly's embedded resources to the virtual file system; the
                // localization JSON path below is resolved through it.
                options.FileSets.AddEmbedded<MyProjectNameModule>();
            });

            Configure<AbpLocalizationOptions>(options =>
            {
                // "en" is the resource's default culture, and its texts are loaded from JSON files
                // under the virtual folder.
                options.Resources
                    .Add<MyProjectNameResource>("en")
                    .AddVirtualJson("/Localization/MyProjectName");

                options.DefaultResourceType = typeof(MyProjectNameResource);
            });

            Configure<AbpExceptionLocalizationOptions>(options =>
            {
                // Exception codes in the "MyProjectName" namespace get their messages from this
                // resource.
                options.MapCodeNamespace("MyProjectName", typeof(MyProjectNameResource));
            });

            // As singletons, each window is created once and the same instance is handed out on
            // every resolve.
            context.Services.AddSingleton<MainWindow>();

            context.Services.AddSingleton<IdentificationWindow>();

            // As transients, a new view or view model is built on each resolve, so none keeps
            // state between uses.
            context.Services.AddTransient<SingleTaskProgressView>();
            context.Services.AddTransient<SingleTaskProgressViewModel<SingleTaskProgressView, string>>();
            context.Services.AddTransient<EditTimePunchesViewModel>();
            context.Services.AddTransient<QueryToolbarViewModel>();
            context.Services.AddTransient<TimePunchesViewModel>();
            context.Services.AddTransient<EmployeeTimeCartViewModel>();
        }

        /// <summary>
        /// 同时读取多个json文件
        /// </summary>
        public void ConfigureOptionsFiles(ServiceConfigurationContext context)
        {

            var configuration = context.Services.GetConfiguration();
            // Files are read from the executable's folder; optional: true lets a missing file be
            // skipped, and reloadOnChange watches them for edits.
            var otherConfiguration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("Option7Shifts.json", optional: true, reloadOnChange: true)
                .AddJsonFile("OptionObteza.json", optional: true, reloadOnChange: true)
                .AddJsonFile("FastReportOptions.json", optional: true, reloadOnChange: true)
                .Build();

            // Later sources win on equal keys, so a key set in the JSON files overrides the same
            // key from the original configuration.
            var mergedConfiguration = new ConfigurationBuilder()
                .AddConfiguration(configuration)
                .AddConfiguration(otherConfiguration)
                .Build();

            // Replace the global configuration
            context.Services.ReplaceConfiguration(mergedConfiguration);
        }
    }
}
