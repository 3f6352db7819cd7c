/*
 * Tests the generic conceptual conveyor: defining a resource as a conveyor on a polyline through
 * its view model, editing it and its control points, the curve and skid validators, the curve
 * utilities, and the jog window's view model. Every test starts from AddResource, which opens a
 * study and adds a resource holding an L-shaped path from (0,0) to (1000,0) to (1000,500).
 * DefineConveyor then picks a start at 200 and a control point near (1000,250), giving a conveyor
 * 1300 long. PickPoint names the point that the next TxPickListener.Pick sets. Message box answers
 * are queued on TxMessageBox.Answers; with none queued, a YesNo box answers Yes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EngineeringInternalExtension.DataTypes.Plc;
using SolroTor.GenericConceptualConveyor;
using SolroTor.GenericConceptualConveyor.ConveyorJog;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.DataTypes.Plc;
using Xunit;

namespace SolroTor.Tests
{
    public class ConveyorTests
    {
        private static TxVector V(double x, double y, double z = 0)
        {
            return new TxVector(x, y, z);
        }

        private static TxTransformation At(TxVector point)
        {
            return new TxTransformation { Translation = point };
        }

        private static void AssertNear(TxVector expected, TxVector actual)
        {
            // The squared distance must stay below 1e-6, so each vector must lie within 0.001 of
            // the expected one.
            Assert.True((expected - actual).X * (expected - actual).X + (expected - actual).Y * (expected - actual).Y + (expected - actual).Z * (expected - actual).Z < 1e-6,
                "expected " + expected + ", was " + actual);
        }

        /// <summary>A resource open for modeling, holding an L-shaped polyline 1500 long.</summary>
        private static TxComponent AddResource(out TxPolyline path)
        {
            Study.Open();
            TxComponent resource = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent("Line"));
            resource.IsOpenForModeling = true;
            // Segments of 1000 and 500 make the path 1500 long; the second leg runs along +Y at x
            // = 1000.
            path = resource.AddObject(new TxPolyline("Path", V(0, 0), V(1000, 0), V(1000, 500)));
            return resource;
        }

        /// <summary>Defines the resource as a conveyor from 200 along the path to its end, with one control point.</summary>
        private static TxPlcGenericConveyor DefineConveyor(TxComponent resource, TxPolyline path)
        {
            Study.Select(resource);
            CApGCCGenericConceptualConveyorViewModel viewModel = new CApGCCGenericConceptualConveyorViewModel();
            bool closed = false;
            // The flag records the view model's request to close its window, which the test
            // expects after a successful create.
            viewModel.CloseAction = () => closed = true;
            viewModel.ConveyorData.CurveObject = path;
            // Pick 0 sets the start. (200,3) lies off the path, and the test expects it projected
            // onto the path at (200,0).
            viewModel.PickPoint(0);
            TxPickListener.Pick(At(V(200, 3)));
            // Pick 2 adds a control point. (1004,250) is expected to land at (1000,250) on the
            // second leg.
            viewModel.PickPoint(2);
            TxPickListener.Pick(At(V(1004, 250)));
            viewModel.CreateUpdateCommand.Execute(null);
            Assert.True(closed);
            // The resource keeps its name, and after the create the object under that name is
            // expected to be a conveyor.
            return (TxPlcGenericConveyor)TxApplication.ActiveDocument.GetObjectsByName("Line").Single();
        }

        [Fact]
        public void DefineAsConveyorOnAPolylineInOneTransaction()
        {
            TxPolyline path;
            TxComponent resource = AddResource(out path);
            // The enabler is off with nothing selected and on once the resource is selected. After
            // the define it turns off again, because the resource is already a conveyor.
            Assert.True(new CCoGCCDefineAsGenericConceptualConveyorCmdEnabler().Enable == false);
            Study.Select(resource);
            Assert.True(new CCoGCCDefineAsGenericConceptualConveyorCmdEnabler().Enable);

            TxPlcGenericConveyor conveyor = DefineConveyor(resource, path);

            // The whole definition is one completed undo transaction, and none is left open.
            Assert.Equal(1, TxApplication.ActiveUndoManager.CompletedTransactions);
            Assert.Equal(0, TxApplication.ActiveUndoManager.OpenTransactions);
            Assert.Same(path, conveyor.PathCurve.Curve);
            AssertNear(V(200, 0), conveyor.PathCurve.StartPoint.Translation);
            AssertNear(V(1000, 500), conveyor.PathCurve.EndPoint.Translation);
            // Transforming the local Z unit vector and subtracting the origin gives the frame's Z
            // axis; it is expected to point along +Y.
            AssertNear(V(0, 1), conveyor.Direction.Transform(V(0, 0, 1)) - conveyor.Direction.Translation);
            TxPlcGenericConceptualConveyorControlPoint point = conveyor.PathCurve.ControlPoints.Single();
            Assert.Equal("CP_0", point.Name);
            AssertNear(V(1000, 250), point.RelativePosition.Translation);
            Assert.True(point.Speed < 0);
            // The length is 1500 minus the 200 before the start: 800 along the first leg plus 500
            // along the second gives 1300.
            Assert.Equal(1300, conveyor.Length, 6);
            Assert.False(conveyor.IsClosed);
            Assert.Equal(10, conveyor.MaxSpeed);
            Assert.Equal(0.1, conveyor.MovingSurfaceSensitivity);
            Assert.Equal(0.1, conveyor.MovingSurfaceCollisionTolerance);
            // The conveyor's only child is the path curve.
            Assert.Equal(new[] { "Path" }, conveyor.Select(o => o.Name).ToArray());
            Assert.False(new CCoGCCDefineAsGenericConceptualConveyorCmdEnabler().Enable);
        }

        [Fact]
        public void DefineWithoutACurveFailsAndClosesItsTransaction()
        {
            TxPolyline path;
            TxComponent resource = AddResource(out path);
            Study.Select(resource);
            CApGCCGenericConceptualConveyorViewModel viewModel = new CApGCCGenericConceptualConveyorViewModel();
            viewModel.CloseAction = () => { };

            // With no curve set, create throws. The transaction must still be closed, and the
            // resource must not have become a conveyor.
            Assert.ThrowsAny<Exception>(() => viewModel.CreateUpdateCommand.Execute(null));
            Assert.Equal(0, TxApplication.ActiveUndoManager.OpenTransactions);
            Assert.IsNotAssignableFrom<ITxPlcGenericConveyor>(TxApplication.ActiveDocument.GetObjectsByName("Line").Single());
        }

        /// <summary>The view model's edit branch first closes the conveyor's jog window through
        /// CApConveyorJogManager, which holds WPF windows and so does not load under Mono: the data is
        /// edited here, and the write to the conveyor is checked by reading.</summary>
        [Fact]
        public void EditConveyorDataLoadsTheConveyorAndEditsItsSettingsAndSkidPoints()
        {
            TxPolyline path;
            TxPlcGenericConveyor conveyor = DefineConveyor(AddResource(out path), path);
            // A skid whose conveying frame sits 50 above its origin is added so that a skid point
            // can carry it.
            TxConceptualSkid skid = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxConceptualSkid("Skid"));
            skid.AddConveyingFrame(At(V(0, 0, 50)));
            // Selecting an existing conveyor makes the new view model load that conveyor's data
            // instead of starting a new definition.
            Study.Select(conveyor);

            CApGCCGenericConceptualConveyorViewModel viewModel = new CApGCCGenericConceptualConveyorViewModel();
            viewModel.CloseAction = () => { };
            CApGCCGenericConceptualConveyorData data = viewModel.ConveyorData;
            Assert.Equal("Line", data.Name);
            AssertNear(V(200, 0), data.StartPoint);
            Assert.Equal(new[] { "CP_0" }, data.ControlPointsList.Select(p => p.Name).ToArray());

            // These edits change only the data. After OnWindowClosing, the conveyor still has its
            // old name and there is still only the one transaction from the define.
            data.Name = "Line1";
            data.Speed = 20;
            data.ConveyingTolerance = 0.5;
            data.CollisionTolerance = 0.2;
            data.IsSkid = true;
            // Pick 4 adds a skid point at (600,-2), expected on the path at (600,0). It gets the
            // next free name, CP_1, and is listed before CP_0, which lies further along the path.
            viewModel.PickPoint(4);
            TxPickListener.Pick(At(V(600, -2)));
            CApGenericConceptualConveyorControlPoint skidPoint = data.CurrentCotrolPoint;
            Assert.Equal(new[] { "CP_1", "CP_0" }, data.ControlPointsList.Select(p => p.Name).ToArray());
            skidPoint.AddItemToSkidObjectsList(new TxPlcControlPointSkidData(At(skidPoint.Point), skid));
            TxGhostSkid ghost = (TxGhostSkid)skidPoint.GhostSkidObjectsList.Single();
            // The ghost skid is placed so that the skid's frame, 50 above its origin, meets the
            // point: 0 - 50 gives Z = -50.
            AssertNear(V(600, 0, -50), ghost.AbsoluteLocation.Translation);
            // A point carrying a skid is expected to become a start-load point.
            Assert.Equal(TxConveyorControlPointType.TxConveyorControlPointType_StartLoadPoint, skidPoint.ControlPointType);
            viewModel.ApplyControlPointsChanges();
            // Reversing swaps the ends, so the start becomes the path's end (1000,500) and the
            // direction's Z axis turns to -X.
            data.ReverseDirection = true;
            AssertNear(V(1000, 500), data.StartPoint);
            AssertNear(V(-1, 0), data.Direction.Transform(V(0, 0, 1)) - data.Direction.Translation);
            // Restoring from the curve keeps both points, so CP_1 was written to the curve by
            // ApplyControlPointsChanges.
            viewModel.RestoreControlPointsfromCurve();
            Assert.Equal(new[] { "CP_1", "CP_0" }, data.ControlPointsList.Select(p => p.Name).ToArray());
            // Closing the window is expected to delete the ghost skid.
            viewModel.OnWindowClosing(null, null);

            Assert.False(ghost.IsValid());
            Assert.Equal("Line", conveyor.Name);
            Assert.Equal(1, TxApplication.ActiveUndoManager.CompletedTransactions);
        }

        [Fact]
        public void ControlPointsCancelRestoresAndDeleteRemoves()
        {
            TxPolyline path;
            TxPlcGenericConveyor conveyor = DefineConveyor(AddResource(out path), path);
            Study.Select(conveyor);
            CApGCCGenericConceptualConveyorViewModel viewModel = new CApGCCGenericConceptualConveyorViewModel();
            CApGCCGenericConceptualConveyorData data = viewModel.ConveyorData;

            // Pick 5 at (1000,400) adds a delete point next to CP_0. Restoring from the curve
            // discards it, because it was never applied.
            viewModel.PickPoint(5);
            TxPickListener.Pick(At(V(1000, 400)));
            Assert.Equal(TxConveyorControlPointType.SkidDelete, data.CurrentCotrolPoint.ControlPointType);
            Assert.Equal(2, data.ControlPointsList.Count);
            viewModel.RestoreControlPointsfromCurve();
            Assert.Equal(new[] { "CP_0" }, data.ControlPointsList.Select(p => p.Name).ToArray());

            // A copy of the list is passed, and afterwards the control point list must be empty.
            viewModel.DeleteControlPoints(data.ControlPointsList.ToList());
            Assert.Empty(data.ControlPointsList);
        }

        [Fact]
        public void PicksBeforeTheStartOfAnOpenPathAreRefused()
        {
            TxPolyline path;
            TxComponent resource = AddResource(out path);
            Study.Select(resource);
            CApGCCGenericConceptualConveyorViewModel viewModel = new CApGCCGenericConceptualConveyorViewModel();
            viewModel.ConveyorData.CurveObject = path;
            // Pick 1 sets the end at 800. The later start pick at 900 lies beyond that end, so it
            // is refused and the start stays at the path's first vertex (0,0).
            viewModel.PickPoint(1);
            TxPickListener.Pick(At(V(800, 0)));
            viewModel.PickPoint(0);
            TxPickListener.Pick(At(V(900, 0)));

            AssertNear(V(0, 0), viewModel.ConveyorData.StartPoint);
            AssertNear(V(800, 0), viewModel.ConveyorData.EndPoint);
        }

        [Fact]
        public void CurveValidatorTakesCurvesThatDoNotCrossThemselves()
        {
            TxPolyline path;
            TxComponent resource = AddResource(out path);
            // The first segment (0,0)-(100,100) and the third (100,0)-(0,100) cross at (50,50), so
            // this polyline must be rejected.
            TxPolyline crossing = resource.AddObject(new TxPolyline("Crossing", V(0, 0), V(100, 100), V(100, 0), V(0, 100)));
            Tx1DimensionalGeometry edge = resource.AddObject(new Tx1DimensionalGeometry("Edge", V(0, 0), V(50, 0), V(50, 50)));
            CApGCCCurveValidator validator = new CApGCCCurveValidator(resource);
            string message;

            Assert.True(validator.IsValidObject(path, out message));
            Assert.True(validator.IsValidObject(edge, out message));
            // Validating leaves the resource's children as they were, in the order they were
            // added.
            Assert.Equal(new[] { "Path", "Crossing", "Edge" }, resource.Select(o => o.Name).ToArray());
            Assert.False(validator.IsValidObject(crossing, out message));
            // The resource itself is not a curve and is rejected with a message that starts with
            // "Invalid curve.".
            Assert.False(validator.IsValidObject(resource, out message));
            Assert.StartsWith("Invalid curve.", message);
            // GetObject finds a curve by its name; an unknown name fails text validation.
            Assert.Same(path, validator.GetObject("Path"));
            Assert.False(validator.IsValidText("Nothing", out message));
        }

        [Fact]
        public void SkidValidatorTakesSkidsWithAConveyingFrame()
        {
            TxPolyline path;
            TxComponent resource = AddResource(out path);
            TxConceptualSkid skid = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxConceptualSkid("Skid"));
            // An identity conveying frame is enough for Skid to pass; Bare has no frame and is
            // rejected for that reason.
            skid.AddConveyingFrame(new TxTransformation());
            TxConceptualSkid bare = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxConceptualSkid("Bare"));
            CApSkidCPValidator validator = new CApSkidCPValidator();
            string message;

            Assert.True(validator.IsValidObject(skid, out message));
            Assert.True(validator.IsValidText("Skid", out message));
            Assert.False(validator.IsValidObject(bare, out message));
            Assert.Equal("Missing conveying frame.", message);
            // A resource is not a skid, and an unknown name fails with a message starting "Invalid
            // Skids.".
            Assert.False(validator.IsValidObject(resource, out message));
            Assert.False(validator.IsValidText("Nothing", out message));
            Assert.StartsWith("Invalid Skids.", message);
        }

        [Fact]
        public void UtilsMeasureAndProjectOnACurve()
        {
            TxPolyline path;
            AddResource(out path);
            // The square is closed because its last vertex repeats its first, while the L-shaped
            // path ends away from its start.
            TxPolyline square = new TxPolyline("Square", V(0, 0), V(10, 0), V(10, 10), V(0, 10), V(0, 0));

            // A 3-4-5 triangle gives a distance of 5.
            Assert.Equal(5, CApGCCUtils.CalculateDistance(V(0, 0), V(3, 4)), 9);
            // (500,20) projects straight onto the first leg at (500,0).
            AssertNear(V(500, 0), CApGCCUtils.GetPointOnCurve(path, V(500, 20)));
            // (750,0) lies 750 along the 1500-long path, so its parameter is 0.5.
            Assert.Equal(0.5, CApGCCUtils.GetParameterizedPointOnCurve(path, V(750, 0)).TParam, 9);
            // A point 200 off the path gives no parameterized point.
            Assert.Null(CApGCCUtils.GetParameterizedPointOnCurve(path, V(500, 200)));
            Assert.True(CApGCCUtils.IsClosedCurve(square));
            Assert.False(CApGCCUtils.IsClosedCurve(path));
        }

        private static CApCJConveyorJogViewModel OpenJog(out TxPlcGenericConveyor conveyor)
        {
            TxPolyline path;
            conveyor = DefineConveyor(AddResource(out path), path);
            // Positions at 100 and 2000 are added; the second lies beyond the conveyor's length of
            // 1300.
            conveyor.Positions.Add(new TxPlcGenericConceptualConveyorPositionData("Load", 100));
            conveyor.Positions.Add(new TxPlcGenericConceptualConveyorPositionData("Far", 2000));
            Study.Select(conveyor);
            return new CApCJConveyorJogViewModel();
        }

        [Fact]
        public void JogMovesTheConveyorWithinItsLimits()
        {
            TxPlcGenericConveyor conveyor;
            CApCJConveyorJogViewModel viewModel = OpenJog(out conveyor);
            CApCJConveyorJogData data = viewModel.ConveyorJogData;
            // With automatic limits, the jog range runs from 0 to the length, 1300.
            Assert.Equal(0, data.MinConveyorJogPosition);
            Assert.Equal(1300, data.MaxConveyorJogPosition, 6);
            Assert.Equal("Conveyor Jog - Line", data.Name);

            data.ConveyorPosition = data.TrimInsideJogLimits(500);
            Assert.Equal(500, conveyor.CurrentPosition);
            // Moving the conveyor adds a second completed transaction after the define.
            Assert.Equal(2, TxApplication.ActiveUndoManager.CompletedTransactions);

            // -30 is trimmed to the low limit 0.
            data.ConveyorPosition = data.TrimInsideJogLimits(-30);
            Assert.Equal(0, conveyor.CurrentPosition);

            // A pick with no position sets the zero position. (1000,0) lies 1000 along the path,
            // which is 800 past the start at 200. The zero moves to 800, the current position 0
            // reads as -800, and the limits become -800 and 1300 - 800 = 500.
            viewModel.PickPoint(null);
            TxPickListener.Pick(At(V(1000, 0)));
            Assert.Equal(800, data.ZeroPosition, 6);
            Assert.Equal(-800, conveyor.CurrentPosition, 6);
            Assert.Equal(-800, data.MinConveyorJogPosition, 6);
            Assert.Equal(500, data.MaxConveyorJogPosition, 6);

            // Without automatic limits, the minimum becomes -999999 and 5000 is accepted without
            // trimming.
            data.AutoLimit = false;
            Assert.Equal(-999999, data.MinConveyorJogPosition);
            data.ConveyorPosition = 5000;
            Assert.Equal(5000, conveyor.CurrentPosition);

            // Reset puts the conveyor back where it was before jogging, which reads -800 against
            // the new zero.
            viewModel.ResetConveyorState();
            Assert.Equal(-800, conveyor.CurrentPosition, 6);
            Assert.Equal(-800, data.ConveyorPosition, 6);
            viewModel.OnWindowClosing(null, null);
        }

        [Fact]
        public void JumpBeyondALimitAsksAndGoesToTheLimitOnlyOnYes()
        {
            TxPlcGenericConveyor conveyor;
            CApCJConveyorJogViewModel viewModel = OpenJog(out conveyor);
            CApCJConveyorJogData data = viewModel.ConveyorJogData;
            bool trimmed;

            // No is queued for the question about jumping past the limit to Far at 2000. The jump
            // is reported as trimmed, but the conveyor does not move.
            TxMessageBox.Answers.Enqueue(DialogResult.No);
            data.ConditionalJumpToPosition(viewModel.PositionsData.GetPosition("Far"), out trimmed);
            Assert.True(trimmed);
            Assert.Equal(0, conveyor.CurrentPosition);

            // Yes is queued. The value 0 in the passed object is not used: the conveyor goes to
            // the 1300 limit, and the selection is then cleared.
            TxMessageBox.Answers.Enqueue(DialogResult.Yes);
            viewModel.SelectedPosition = new TxPlcGenericConceptualConveyorPositionData("Far", 0);
            Assert.Equal(1300, conveyor.CurrentPosition, 6);
            Assert.Null(viewModel.SelectedPosition);
        }

        [Fact]
        public void PositionsAreFoundByNameAndValueAndRenamed()
        {
            TxPlcGenericConveyor conveyor;
            CApCJConveyorJogViewModel viewModel = OpenJog(out conveyor);
            CApCJPositionsData positions = viewModel.PositionsData;

            // Selecting by name moves to Load's stored 100. Because 100 lies within the limits,
            // the selection stays on Load.
            viewModel.SelectedPosition = new TxPlcGenericConceptualConveyorPositionData("Load", 0);
            Assert.Equal(100, conveyor.CurrentPosition);
            Assert.Equal("Load", viewModel.SelectedPosition.Name);
            // Lookup by value matches 100.000001 but not 101, and an unknown name returns null.
            Assert.Equal("Load", positions.GetPosition(100.000001).Name);
            Assert.Null(positions.GetPosition(101));
            Assert.Null(positions.GetPosition("Unknown"));

            // Positions are renamed by index and by name. Renaming Exit to an empty name leaves it
            // as Exit.
            viewModel.UpdatePositionName(0, "Unload");
            positions.UpdatePositionName("Far", new TxPlcGenericConceptualConveyorPositionData("Exit", 0));
            positions.UpdatePositionName("Exit", new TxPlcGenericConceptualConveyorPositionData("", 0));
            Assert.Equal(new[] { "Unload", "Exit" }, conveyor.Positions.Select(p => p.Name).ToArray());
        }
    }
}
