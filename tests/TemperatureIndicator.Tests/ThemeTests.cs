/*
 * Checks the built control and its theme against each other by reading the control's C# source,
 * the Generic.xaml template and the compiled assembly from the test output directory. Part names
 * and types, and dependency property names, are pulled from the source with regular expressions
 * and matched against the XAML or the wrapper properties. The compiled assembly's metadata is also
 * checked for the embedded theme and its ThemeInfo registration.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace TemperatureIndicator.Tests
{
    public class ThemeTests
    {
        /// <summary>
        /// Files are resolved against the test's base directory, so the source and XAML must be
        /// copied there beside the test assembly.
        /// </summary>
        static string Read(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, name));

        [Fact]
        public void TemplateHoldsEveryPartTheControlFetches()
        {
            string code = Read("TemperatureIndicatorControl.cs");
            // Fetched parts and attribute-declared parts are concatenated without removing
            // duplicates, so a part that appears in both forms counts twice toward the expected
            // total.
            var parts = Regex.Matches(code, @"GetTemplateChild\(""(\w+)""\) as (\w+)")
                .Concat(Regex.Matches(code, @"TemplatePart\(Name = ""(\w+)"", Type = typeof\((\w+)\)\)"))
                .Select(m => (Name: m.Groups[1].Value, Type: m.Groups[2].Value))
                .ToList();
            Assert.Equal(13, parts.Count);

            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var template = XDocument.Parse(Read("Generic.xaml")).Descendants()
                .Single(e => e.Name.LocalName == "ControlTemplate");
            foreach (var part in parts)
            {
                // SingleOrDefault throws if two template elements share the x:Name, so part names
                // must be unique within the template.
                var element = template.Descendants().SingleOrDefault(e => (string)e.Attribute(x + "Name") == part.Name);
                Assert.True(element != null, $"no part named {part.Name}");
                // The XAML element's local name must equal the C# cast or typeof name exactly.
                Assert.Equal(part.Type, element.Name.LocalName);
            }
        }

        [Fact]
        public void DependencyPropertiesAreRegisteredUnderTheirWrappersNames()
        {
            string code = Read("TemperatureIndicatorControl.cs");
            var registered = Regex.Matches(code, @"Register\s*\(\s*""(\w+)""").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(23, registered.Count);
            Assert.All(registered, name => Assert.Matches(@"public [\w.]+ " + name + @"\s*\{", code));
        }

        [Fact]
        public void AssemblyCarriesTheGenericThemeAndRegistersIt()
        {
            using var pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "TemperatureIndicator.dll")));
            var metadata = pe.GetMetadataReader();

            var resource = metadata.ManifestResources.Select(metadata.GetManifestResource)
                .Single(r => metadata.GetString(r.Name) == "TemperatureIndicator.g.resources");
            // In the resources directory, each manifest resource starts at its offset with a
            // 4-byte length followed by that many bytes.
            var data = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress).GetReader();
            data.Offset = (int)resource.Offset;
            byte[] bytes = data.ReadBytes(data.ReadInt32());
            using var reader = new ResourceReader(new MemoryStream(bytes));
            var keys = reader.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Key);
            Assert.Contains("themes/generic.baml", keys);

            var themeInfo = metadata.GetAssemblyDefinition().GetCustomAttributes().Select(metadata.GetCustomAttribute)
                .Single(a => metadata.GetString(metadata.GetTypeReference(
                    (TypeReferenceHandle)metadata.GetMemberReference((MemberReferenceHandle)a.Constructor).Parent).Name) == "ThemeInfoAttribute");
            var value = metadata.GetBlobReader(themeInfo.Value);
            // This skips the custom attribute blob's 16-bit prolog and then the first constructor
            // argument, the theme-specific dictionary location, leaving the generic location.
            value.ReadUInt16();
            value.ReadInt32();
            Assert.Equal(1, value.ReadInt32()); // ResourceDictionaryLocation.SourceAssembly: the generic theme
        }
    }
}
