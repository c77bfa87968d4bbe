using System;
using System.IO;
using System.Xml;
using DotNetNuke.Entities.Modules;
using Xunit;

namespace EvriRen.Modules.LanraVexNews.Widgets.Tests
{
    [Collection("Site")]
    public class InstallTests
    {
        /// <summary>The site fixture installs the module from this manifest, as DNN does; every other test runs on what it installed.</summary>
        [Fact]
        public void Manifest_NamesThePortableBusinessController_AndTheInstallScript()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DesktopModules", "LanraVexnewsWidgets");
            var manifest = new XmlDocument();
            manifest.Load(Path.Combine(folder, "LanraVexnewsWidgets.dnn"));

            Type controller = Type.GetType(manifest.SelectSingleNode("//businessControllerClass").InnerText, true);
            Assert.IsAssignableFrom<IPortable>(Activator.CreateInstance(controller));
            Assert.True(File.Exists(Path.Combine(folder, manifest.SelectSingleNode("//script[@type='Install']/name").InnerText)));
        }
    }
}
