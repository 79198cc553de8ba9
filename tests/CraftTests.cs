using System;
using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Jalmeria.Tests
{
    public class CraftTests
    {
        private readonly ITestOutputHelper output;
        public CraftTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            var err = new StringWriter();
            var old = Console.Error;
            Console.SetError(err);
            try
            {
                Setup.Survival("1234");
                Play.GiveItems("Oak Log", 3);
                Play.GiveItems("Granite Stone", 3);
                Play.GiveItems("Reed Fiber", 4);
                output.WriteLine(Report.Village());
                CraftTabContent tab = Play.SelectCraftRecipe("Stone Axe");
                output.WriteLine("msg " + tab.messageText.text);
                Play.Craft();
                output.WriteLine(Report.Village());
                tab = Play.SelectCraftRecipe("Rope");
                output.WriteLine("msg " + tab.messageText.text);
                Play.Craft();
                output.WriteLine(Report.Village());
            }
            finally { Console.SetError(old); output.WriteLine(err.ToString()); }
        }
    }
}
