// Stand-ins for the Volo.Abp packages that the package registry here does not serve (Volo.Abp.Autofac,
// .AutoMapper, .ObjectMapping, .Localization with its ExceptionHandling, .VirtualFileSystem), with the
// members the program calls. The object mapper hands on to AutoMapper; the localizer reads the JSON
// texts embedded in the module's assembly.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.Autofac
{
    /// <summary>Nothing in the program uses Autofac's own features: the module only takes its place.</summary>
    public class AbpAutofacModule : AbpModule
    {
    }
}

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        /// <summary>
        /// Only the one-argument Map is declared here, whereas ABP's IObjectMapper also offers a
        /// Map that fills an existing destination object.
        /// </summary>
        TDestination Map<TSource, TDestination>(TSource source);
    }
}

namespace Volo.Abp.AutoMapper
{
    using Volo.Abp.ObjectMapping;

    public class AbpAutoMapperModule : AbpModule
    {
    }

    /// <summary>
    /// AddMaps ignores its validate argument, so the mapping configuration is never checked here,
    /// whereas ABP validates the profiles of that assembly when validate is true.
    /// </summary>
    public class AbpAutoMapperOptions
    {
        internal List<Assembly> Assemblies { get; } = new();

        /// <summary>Adds the AutoMapper profiles of TModule's assembly.</summary>
        public void AddMaps<TModule>(bool validate = false) => Assemblies.Add(typeof(TModule).Assembly);
    }

    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper<TModule>(this IServiceCollection services) =>
            services.AddSingleton<IObjectMapper, AutoMapperObjectMapper>();
    }

    internal class AutoMapperObjectMapper : IObjectMapper
    {
        private readonly IMapper _mapper;

        /// <summary>The profiles of the assemblies; a type that cannot load (WPF on a runtime without it) is passed over.</summary>
        public AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options) =>
            _mapper = new MapperConfiguration(cfg => cfg.AddProfiles(options.Value.Assemblies.SelectMany(LoadableTypes)
                .Where(t => typeof(Profile).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (Profile)Activator.CreateInstance(t)!))).CreateMapper();

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.OfType<Type>();
            }
        }

        public TDestination Map<TSource, TDestination>(TSource source) => _mapper.Map<TSource, TDestination>(source);
    }
}

namespace Volo.Abp.VirtualFileSystem
{
    public class VirtualFileSetList : List<(Assembly Assembly, string BaseNamespace)>
    {
        public void AddEmbedded<T>() => Add((typeof(T).Assembly, typeof(T).Namespace!));
    }

    public class AbpVirtualFileSystemOptions
    {
        public VirtualFileSetList FileSets { get; } = new();
    }
}

namespace Volo.Abp.Localization
{
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizationResourceNameAttribute : Attribute
    {
        /// <summary>
        /// The name is dropped and the attribute has no Name property, unlike ABP, which keeps the
        /// resource name on the attribute.
        /// </summary>
        public LocalizationResourceNameAttribute(string name)
        {
        }
    }

    public class LocalizationResource
    {
        public LocalizationResource(string defaultCultureName)
        {
            DefaultCultureName = defaultCultureName;
        }

        public string DefaultCultureName { get; }

        internal List<string> VirtualJsonPaths { get; } = new();

        public LocalizationResource AddVirtualJson(string virtualPath)
        {
            VirtualJsonPaths.Add(virtualPath);
            return this;
        }
    }

    public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
    {
        public LocalizationResource Add<TResource>(string defaultCultureName) =>
            this[typeof(TResource)] = new LocalizationResource(defaultCultureName);
    }

    public class AbpLocalizationOptions
    {
        public LocalizationResourceDictionary Resources { get; } = new();

        public Type? DefaultResourceType { get; set; }
    }

    public class AbpLocalizationModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context) =>
            context.Services.AddSingleton(typeof(IStringLocalizer<>), typeof(JsonStringLocalizer<>));
    }

    /// <summary>
    /// Texts of TResource from the embedded JSON files ({"culture": "en", "texts": {...}}) under its
    /// virtual paths, for the UI culture, then its parent, then the resource's default culture.
    /// </summary>
    internal class JsonStringLocalizer<TResource> : IStringLocalizer<TResource>
    {
        private readonly Dictionary<string, Dictionary<string, string>> _textsByCulture = new();
        private readonly string _defaultCultureName = "en";

        public JsonStringLocalizer(IOptions<AbpLocalizationOptions> localizationOptions, IOptions<AbpVirtualFileSystemOptions> fileSystemOptions)
        {
            if (!localizationOptions.Value.Resources.TryGetValue(typeof(TResource), out var resource)) return;
            _defaultCultureName = resource.DefaultCultureName;
            foreach (var (assembly, baseNamespace) in fileSystemOptions.Value.FileSets)
            foreach (var path in resource.VirtualJsonPaths)
            {
                var prefix = baseNamespace + path.Replace('/', '.') + ".";
                foreach (var name in assembly.GetManifestResourceNames().Where(n => n.StartsWith(prefix) && n.EndsWith(".json")))
                {
                    using var document = JsonDocument.Parse(assembly.GetManifestResourceStream(name)!);
                    var culture = document.RootElement.GetProperty("culture").GetString()!;
                    if (!_textsByCulture.TryGetValue(culture, out var texts)) _textsByCulture[culture] = texts = new();
                    foreach (var text in document.RootElement.GetProperty("texts").EnumerateObject())
                        texts[text.Name] = text.Value.GetString()!;
                }
            }
        }

        public LocalizedString this[string name] => Find(name);

        public LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                var text = Find(name);
                return new LocalizedString(name, string.Format(text.Value, arguments), text.ResourceNotFound);
            }
        }

        /// <summary>
        /// includeParentCultures is ignored: the parent culture and the resource's default culture
        /// are always included, whereas the Microsoft contract leaves parent cultures out when it
        /// is false.
        /// </summary>
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
            CultureNames().SelectMany(c => _textsByCulture.GetValueOrDefault(c) ?? new())
                .DistinctBy(t => t.Key).Select(t => new LocalizedString(t.Key, t.Value));

        private LocalizedString Find(string name)
        {
            foreach (var culture in CultureNames())
                if (_textsByCulture.TryGetValue(culture, out var texts) && texts.TryGetValue(name, out var value))
                    return new LocalizedString(name, value);
            return new LocalizedString(name, name, resourceNotFound: true);
        }

        private IEnumerable<string> CultureNames()
        {
            var culture = CultureInfo.CurrentUICulture;
            yield return culture.Name;
            if (culture.Parent != CultureInfo.InvariantCulture) yield return culture.Parent.Name;
            yield return _defaultCultureName;
        }
    }
}

namespace Volo.Abp.Localization.ExceptionHandling
{
    public class AbpExceptionLocalizationOptions
    {
        /// <summary>
        /// Does nothing, so no error code is localized through the mapped resource, unlike ABP,
        /// which uses this mapping to find the texts of business exceptions by their code
        /// namespace.
        /// </summary>
        public void MapCodeNamespace(string errorCodeNamespace, Type type)
        {
        }
    }
}
