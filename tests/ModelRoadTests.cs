/*
 * Checks ModelRoad's lap geometry on the track ViewGame uses: six turn points, 20 and an inner
 * width of 4 passed to Init. GetPostionByPercent maps a lap fraction from 0 to 1 and an ESide lane
 * to a position. The tests sample it for closure, smoothness, lane spacing, out-of-range input and
 * a failed Init. The road is built directly, without the TestWorld setup the other test classes
 * use.
 */
using System;
using System.Collections.Generic;
using MainGame;
using UnityEngine;
using Xunit;

namespace MainGame.Tests
{
    public class ModelRoadTests
    {
        const float InnerWidth = 4f;

        /// <summary>The track that ViewGame builds.</summary>
        static ModelRoad GameRoad()
        {
            var road = new ModelRoad();
            road.Init(new List<Vector3>
            {
                new Vector3(55, 0, -35), new Vector3(55, 0, 5), new Vector3(15, 0, 5),
                new Vector3(-15, 0, 5), new Vector3(-55, 0, 5), new Vector3(-55, 0, -35),
            }, 20f, InnerWidth);
            return road;
        }

        [Fact]
        public void LapIsAClosedLoopThatStartsAndEndsAtItsStartPoint()
        {
            ModelRoad road = GameRoad();
            // Every ESide value is checked, so a lane added to the enum is covered too.
            foreach (ModelRoad.ESide side in Enum.GetValues(typeof(ModelRoad.ESide)))
            {
                Vector3 start = road.GetPostionByPercent(0f, side);
                Assert.True(Vector3.Distance(start, road.GetPostionByPercent(1f, side)) < 0.01f);
                Vector3 previous = start;
                // 2000 samples per lap, each compared with the one before.
                for (int i = 1; i <= 2000; i++)
                {
                    Vector3 point = road.GetPostionByPercent(i / 2000f, side);
                    // A car moves at most a few tenths of a unit per sample: no jump anywhere.
                    Assert.True(Vector3.Distance(previous, point) < 0.5f, side + " jumps at " + i / 2000f);
                    previous = point;
                }
            }
        }

        [Fact]
        public void LanesLieTwiceTheInnerWidthApartOnTheStraights()
        {
            ModelRoad road = GameRoad();
            foreach (float percent in new[] { 0.02f, 0.5f, 0.98f })
            {
                Vector3 inner = road.GetPostionByPercent(percent, ModelRoad.ESide.INNER);
                Vector3 outer = road.GetPostionByPercent(percent, ModelRoad.ESide.OUTER);
                // At 2%, 50% and 98% of the lap the lanes are 8 apart, twice InnerWidth, to three
                // decimal places.
                Assert.Equal(2 * InnerWidth, Vector3.Distance(inner, outer), 3);
            }
        }

        [Fact]
        public void ProgressOutsideTheLapGivesTheStartPoint()
        {
            ModelRoad road = GameRoad();
            // (0, 0, -35) lies midway between the first turn point (55, 0, -35) and the last (-55,
            // 0, -35). Both -0.1 and 1.5 return it, whatever the side.
            Vector3 startPoint = new Vector3(0, 0, -35);
            Assert.True(road.GetPostionByPercent(-0.1f, ModelRoad.ESide.INNER) == startPoint);
            Assert.True(road.GetPostionByPercent(1.5f, ModelRoad.ESide.OUTER) == startPoint);
        }

        [Fact]
        public void InitWithoutSixTurnPointsLogsAndLeavesTheRoadUnbuilt()
        {
            var output = new System.IO.StringWriter();
            var console = Console.Out;
            // Console output is redirected to catch the log and restored in finally, even if Init
            // throws.
            Console.SetOut(output);
            var road = new ModelRoad();
            try
            {
                // Two points and null both fail Init's check without throwing, and the road stays
                // unbuilt, so the later lookup throws NullReferenceException.
                road.Init(new List<Vector3> { Vector3.zero, Vector3.one }, 20f, InnerWidth);
                road.Init(null, 20f, InnerWidth);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ModelRoad初始化参数错误", output.ToString());
            Assert.Throws<NullReferenceException>(() => road.GetPostionByPercent(0.5f, ModelRoad.ESide.MIDDLE));
        }
    }
}
