using System;
using System.Linq;
using Jalmeria.Example;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Jalmeria.Tests
{
    public class CameraTests
    {
        private readonly ITestOutputHelper output;
        public CameraTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Probe()
        {
            Setup.Survival("1234");
            MainCamera cam = MainCamera.Instance;
            CameraLimits lim = CameraLimits.Instance;
            var map = Village.Village.Instance.levelMap;
            output.WriteLine($"cam {cam.transform.position} size {cam.GetComponent<Camera>().orthographicSize} goal {cam.currentZoomLevelGoal}");
            output.WriteLine($"lim {lim.transform.position} {lim.width}x{lim.height} X0 {lim.X0} X1 {lim.X1}");
            output.WriteLine($"cell00 {map.GetCell(0,0).transform.position} cellNN {map.GetCell(map.size-1,map.size-1).transform.position} cell0N {map.GetCell(0,map.size-1).transform.position} cellN0 {map.GetCell(map.size-1,0).transform.position} size {map.size}");
            output.WriteLine($"screen {Screen.width}x{Screen.height}");
            Input.SetKey(KeyCode.RightArrow, true);
            Engine.PlayFrames(10);
            Input.SetKey(KeyCode.RightArrow, false);
            output.WriteLine($"cam {cam.transform.position}");
            Input.SetAxis("Mouse ScrollWheel", -0.1f);
            Engine.PlayFrame();
            Input.SetAxis("Mouse ScrollWheel", 0f);
            Engine.PlayFrames(100);
            output.WriteLine($"cam size {cam.GetComponent<Camera>().orthographicSize} goal {cam.currentZoomLevelGoal}");
        }
    }
}
