/*
 * Runs a rotating-pipe puzzle. When the launch button is pushed, it walks from FirstPiece along
 * each piece's path to the neighbour that path exits toward, collecting the path points into a
 * LineRenderer. The walk succeeds if LastPiece is left through EndDirection. A coroutine then
 * scrolls the line material's texture offset over a time proportional to the pieces visited, plays
 * failure or success particles, and on the first success disables all buttons and raises OnSolved.
 * Pieces call OnPieceMoved when rotated, which aborts a running flow and resets the line and the
 * button. The static helper maps directions between a piece's local frame and the world for the
 * four quarter-turn orientations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Manages a pipe puzzle with connected pipe pieces
/// </summary>
public class PipePuzzle_Manager : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// This is set on the first successful flow only; later successes play the particles but don't
	/// repeat the solve sound, DisablePuzzle or OnSolved.
	/// </summary>
	[ReadOnly]
	public bool isSolved;

	[Space]
	public PipePuzzle_Piece FirstPiece;
	/// <summary>
	/// World side of FirstPiece that the flow enters from.
	/// </summary>
	public PipePuzzle_Direction LauncherPosition;

	[Space]
	public PipePuzzle_Piece LastPiece;
	/// <summary>
	/// World side that LastPiece must be left through for the path to count as a solution.
	/// </summary>
	public PipePuzzle_Direction EndDirection;

	[Space]
	public LineRenderer lineRenderer;
	public SingleUseButton Button;
	public ParticleSystem Particles_NoWay;
	public Transform Particles_NoWayTransform;

	public ParticleSystem Particles_Success;
	public ParticleSystem Particles_SuccessTransform;

	[Space]
	public UnityEvent OnSolved;

	public SingleUseButton[] puzzleButtons;

	/// <summary>
	/// Per-instance material created in Start; its horizontal texture offset is what animates the
	/// flow along the line.
	/// </summary>
	private Material lineMaterial;

	[Space]
	public Transform lookTarget;

	[Space]
	public SFX_Object SFX_Loop;
	public SFX_Object SFX_OnSolve;
	public SFX_Object SFX_PowerOn;

	[Space]
	public float DurationForOnePart = 0.5f;

	// Force flow to stop
	private bool ForceQuitPath;
	/// <summary>
	/// True while _MakeItFlow runs. OnPieceMoved only requests a stop while this is set, so no stop
	/// request is left pending to kill the next flow at once.
	/// </summary>
	private bool isDrawingPath;

	/// <summary>
	/// Holds the points of the last traced path and is reused between calls; the flow coroutine
	/// reads its last entry to place particles.
	/// </summary>
	private List<Vector3> LinePositions = new List<Vector3>(64);

	[Space]
	public bool ShowDebug;

	#endregion

	#region Methods

	/// <summary>
	/// Turns off every piece button and the launch button; called when the puzzle is first solved.
	/// </summary>
	public void DisablePuzzle()
	{
		for (int i = 0; i < puzzleButtons.Length; i++)
			puzzleButtons[i].Disable();
		Button.Disable();
	}

	public void EnablePuzzle()
	{
		for (int i = 0; i < puzzleButtons.Length; i++)
			puzzleButtons[i].Enable();
		Button.Enable();
	}

	private void Start()
	{
		// Reading .material creates an instance, and assigning it back as sharedMaterial keeps the
		// renderer on that one copy, so offset changes affect only this line.
		lineMaterial = lineRenderer.material;
		lineRenderer.sharedMaterial = lineMaterial;

		// Pushing the launch button starts the flow coroutine.
		Button.Event_ON += OnButtonPushed;
	}



	/// <summary>
	/// The instant argument is ignored; each push starts a new flow coroutine.
	/// </summary>
	public void OnButtonPushed(bool instant = false) => StartCoroutine(_MakeItFlow());

	// The player moved a piece. The current path is not valid and the button must be reset.
	public void OnPieceMoved()
	{
		if (isDrawingPath)
			ForceQuitPath = true;
		ResetLine();
		Button.Reset();
	}


	#region Solver
	/// <summary>
	/// Traces the flow, writes it to the LineRenderer, and returns true only when LastPiece is left
	/// through EndDirection; partCount receives the number of pieces visited. If FirstPiece is
	/// missing or has no path from LauncherPosition, it returns false before touching the line or
	/// partCount.
	/// </summary>
	public bool CalculatePath(ref int partCount)
	{
		if (!FirstPiece) return false;
		if (!(FirstPiece.GetPathFrom(LauncherPosition)).isAllowed) return false;

		PipePuzzle_Piece CurrentPiece = FirstPiece;
		PipePuzzle_Direction CurrentPositionRelativeToPiece = LauncherPosition;

		int partNbr = 0;

		LinePositions.Clear();
		bool isSuccess = false;

		while(true)
		{
			// After the first piece, the loop starts at index 1, leaving out each later path's
			// first point.
			int iter = partNbr == 0 ? 0 : 1;
			++partNbr;
			// Caps the walk at 30 pieces, so pieces linked in a loop can't trap it; when the cap
			// trips, partNbr is 31 and the result is false.
			if (partNbr > 30) break;

			for (int t = iter; t < CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).points.Length; t++)
			{
				var pos = CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).points[t].position;
				// All line points are placed at z = -3, whatever depth the piece has.
				pos.z = -3f;
				LinePositions.Add(pos);
			}

			// Converts the path's exit side from the piece's local frame to a world direction,
			// using the piece's current rotation.
			PipePuzzle_Direction worldDir = CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).GetDesiredWorldNeighbor(CurrentPiece.CurrentOrientation);

			// End
			if (CurrentPiece == LastPiece && worldDir == EndDirection)
			{
                isSuccess = true;
                break;
			}
			// A missing neighbour in the exit direction ends the walk as a failure; the points
			// already added stay, and the last one marks where the flow stopped.
			CurrentPiece = CurrentPiece.GetPotentialNeighbor(worldDir);
			if (CurrentPiece == null)
			    break;
            
			// The next piece is entered from the side facing the current one; leaving through
			// RIGHT means entering the neighbour from LEFT.
			CurrentPositionRelativeToPiece = PipePuzzleHelper.GetOppositeDirection(worldDir);

			// A neighbour with no path from that side blocks the flow.
			if (!CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).isAllowed) break;
		}

		lineRenderer.positionCount = LinePositions.Count;

		lineRenderer.SetPositions(LinePositions.ToArray());

		// With the first piece plus two more, success on the third piece gives partCount 3.
		partCount = partNbr;

		return isSuccess;
	}
	#endregion

	#region Animation
	/// <summary>
	/// Computes the path, animates it and then handles the outcome. BehaviorStart_StickTo locks the
	/// player for the whole run, and PlayerInput restores control at the end on every branch.
	/// </summary>
	IEnumerator _MakeItFlow ()
	{
		isDrawingPath = true;
		int partNbr = 0;
		bool isRightPath = CalculatePath(ref partNbr);
		// Three pieces at DurationForOnePart 0.5 give totalDuration 1.5 seconds.
		float totalDuration = partNbr * DurationForOnePart;

		SoundSystem_SFXPlayer SP_Loop = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Loop, 1.0f);

		LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.none);
		// Animate
		if (partNbr > 0 && !ForceQuitPath)
		{
            float ctime = 0;
            // The stop flag is checked every frame, so rotating a piece mid-flow ends the
            // animation at once.
            while (ctime < totalDuration && !ForceQuitPath)
			{
				// The offset slides from 0.5 to -0.5 over totalDuration; halfway through it is 0.
				lineMaterial.mainTextureOffset = Vector2.right * Mathf.Lerp(0.5f, -0.5f, ctime / totalDuration);
				yield return null;
				ctime += Time.deltaTime;
			}
		}

		if (!ForceQuitPath)
		{
            // Snaps to the final value in case the last frame fell short of totalDuration.
            lineMaterial.mainTextureOffset = Vector2.right * -0.5f;

            if (!isRightPath)
			{
                // A failed path rewinds the line and re-arms the launch button so the player can
                // try again.
                ResetLine();
                Button.Reset();
                // Checks that the list has an entry before indexing its last point.
                if (LinePositions.Count > 0)
                    Particles_NoWay.transform.position = LinePositions[LinePositions.Count - 1];
                Particles_NoWay.Play();
            }
            else
			{
                Particles_Success.transform.position = LinePositions[LinePositions.Count - 1];
                Particles_Success.Play();
                if (!isSolved)
                {
				    isSolved = true;
                    GameManager.SoundSystem.PlayW_SFX(SFX_OnSolve, Particles_Success.transform.position, 1.0f);
				    DisablePuzzle();
				    OnSolved.Invoke();
			    }
            }
		}
		else
        {
		    // An aborted flow skips the outcome and clears the stop request so the next push runs
		    // normally; OnPieceMoved has already reset the line.
		    ForceQuitPath = false;
        }

        LevelSpecific.S.Piku.PlayerInput();
		SP_Loop.Stop();
		isDrawingPath = false;
		yield break;
	}
	/// <summary>
	/// Returns the line to the animation's starting offset.
	/// </summary>
	public void ResetLine()
	{
		lineMaterial.mainTextureOffset = Vector2.right * 0.5f;
	}
	#endregion
	#endregion Methods

	#region Debug
	/// <summary>
	/// Editor view of the same walk as CalculatePath, drawing arrows between consecutive path
	/// points. Unlike CalculatePath, it doesn't stop at LastPiece, and its label shows the number
	/// of pieces visited.
	/// </summary>
	public void OnDrawGizmos()
	{
		if (!ShowDebug) return;

		if (!FirstPiece) return;
		if (!(FirstPiece.GetPathFrom(LauncherPosition)).isAllowed) return;

		PipePuzzle_Piece CurrentPiece = FirstPiece;
		PipePuzzle_Direction CurrentPositionRelativeToPiece = LauncherPosition;

		int partNbr = 0;
		while(true)
		{
			Gizmos.color = Color.white;
			for (int t = CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).points.Length - 1 - 1; t >= 0; t--)
			{
				GizmosX.DrawPointingArrow(CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).points[t].position, CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).points[t+1].position, 0.3f, Color.white);
			}

			PipePuzzle_Direction worldDir = CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).GetDesiredWorldNeighbor(CurrentPiece.CurrentOrientation);
			CurrentPiece = CurrentPiece.GetPotentialNeighbor(worldDir);
			if (CurrentPiece == null) break;
			CurrentPositionRelativeToPiece = PipePuzzleHelper.GetOppositeDirection(worldDir);

			if (!CurrentPiece.GetPathFrom(CurrentPositionRelativeToPiece).isAllowed) break;

			++partNbr;
			if (partNbr > 30) break;
		}

		GizmosX.DrawText("Loop: " + (partNbr + 1), this.transform.position + Vector3.up);
	}
	#endregion Debug
}

#region EPipePuzzleHelpers
public static class PipePuzzleHelper
{
	/// <summary>
	/// Turns a local direction clockwise by the piece's orientation: UP leaves it unchanged, RIGHT
	/// turns it a quarter, DOWN a half and LEFT three quarters. For example, local UP on a
	/// RIGHT-facing piece is world RIGHT.
	/// </summary>
	public static PipePuzzle_Direction GetLocalToWorldPoint (PipePuzzle_Direction Point, PipePuzzle_Direction CurrentOrientation)
	{
		if (CurrentOrientation == PipePuzzle_Direction.UP) return Point;
		if (CurrentOrientation == PipePuzzle_Direction.RIGHT)
		{
			switch (Point)
			{
				default:
				case PipePuzzle_Direction.UP:
					return PipePuzzle_Direction.RIGHT;
				case PipePuzzle_Direction.RIGHT:
					return PipePuzzle_Direction.DOWN;
				case PipePuzzle_Direction.DOWN:
					return PipePuzzle_Direction.LEFT;
				case PipePuzzle_Direction.LEFT:
					return PipePuzzle_Direction.UP;
			}
		}
		else if (CurrentOrientation == PipePuzzle_Direction.DOWN)
		{
			switch (Point)
			{
				default:
				case PipePuzzle_Direction.UP:
					return PipePuzzle_Direction.DOWN;
				case PipePuzzle_Direction.RIGHT:
					return PipePuzzle_Direction.LEFT;
				case PipePuzzle_Direction.DOWN:
					return PipePuzzle_Direction.UP;
				case PipePuzzle_Direction.LEFT:
					return PipePuzzle_Direction.RIGHT;
			}
		}
		else if (CurrentOrientation == PipePuzzle_Direction.LEFT)
		{
			switch (Point)
			{
				default:
				case PipePuzzle_Direction.UP:
					return PipePuzzle_Direction.LEFT;
				case PipePuzzle_Direction.RIGHT:
					return PipePuzzle_Direction.UP;
				case PipePuzzle_Direction.DOWN:
					return PipePuzzle_Direction.RIGHT;
				case PipePuzzle_Direction.LEFT:
					return PipePuzzle_Direction.DOWN;
			}
		}
		return Point;
	}
	/// <summary>
	/// Inverse of GetLocalToWorldPoint, undoing the orientation's clockwise turn. World UP on a
	/// RIGHT-facing piece is local LEFT, and GetLocalToWorldPoint(LEFT, RIGHT) gives UP back.
	/// </summary>
	public static PipePuzzle_Direction GetWorldToLocalPoint(PipePuzzle_Direction Point, PipePuzzle_Direction CurrentOrientation)
	{
		// Projected Point will be either UP, RIGHT, DOWN or LEFT
		switch(Point)
		{
			default:
			case PipePuzzle_Direction.UP:
				switch (CurrentOrientation)
				{
					default:
					case PipePuzzle_Direction.UP:
						return Point;
					case PipePuzzle_Direction.RIGHT:
						return PipePuzzle_Direction.LEFT;
					case PipePuzzle_Direction.DOWN:
						return PipePuzzle_Direction.DOWN;
					case PipePuzzle_Direction.LEFT:
						return PipePuzzle_Direction.RIGHT;
				}
			case PipePuzzle_Direction.RIGHT:
				switch (CurrentOrientation)
				{
					default:
					case PipePuzzle_Direction.UP:
						return PipePuzzle_Direction.RIGHT;
					case PipePuzzle_Direction.RIGHT:
						return PipePuzzle_Direction.UP;
					case PipePuzzle_Direction.DOWN:
						return PipePuzzle_Direction.LEFT;
					case PipePuzzle_Direction.LEFT:
						return PipePuzzle_Direction.DOWN;
				}
			case PipePuzzle_Direction.DOWN:
				switch (CurrentOrientation)
				{
					default:
					case PipePuzzle_Direction.UP:
						return PipePuzzle_Direction.DOWN;
					case PipePuzzle_Direction.RIGHT:
						return PipePuzzle_Direction.RIGHT;
					case PipePuzzle_Direction.DOWN:
						return PipePuzzle_Direction.UP;
					case PipePuzzle_Direction.LEFT:
						return PipePuzzle_Direction.LEFT;
				}
			case PipePuzzle_Direction.LEFT:
				switch (CurrentOrientation)
				{
					default:
					case PipePuzzle_Direction.UP:
						return PipePuzzle_Direction.LEFT;
					case PipePuzzle_Direction.RIGHT:
						return PipePuzzle_Direction.DOWN;
					case PipePuzzle_Direction.DOWN:
						return PipePuzzle_Direction.RIGHT;
					case PipePuzzle_Direction.LEFT:
						return PipePuzzle_Direction.UP;
				}
		}
	}

	/// <summary>
	/// Steps through UP, RIGHT, DOWN, LEFT, or backward when Clockwise is false; any other value
	/// resets to UP.
	/// </summary>
	public static PipePuzzle_Direction GetNextOrientation(PipePuzzle_Direction CurrentOrientation, bool Clockwise = true)
	{
		switch (CurrentOrientation)
		{
			case PipePuzzle_Direction.UP: return (Clockwise ? PipePuzzle_Direction.RIGHT : PipePuzzle_Direction.LEFT);
			case PipePuzzle_Direction.RIGHT: return (Clockwise ? PipePuzzle_Direction.DOWN : PipePuzzle_Direction.UP);
			case PipePuzzle_Direction.DOWN: return (Clockwise ? PipePuzzle_Direction.LEFT : PipePuzzle_Direction.RIGHT);
			case PipePuzzle_Direction.LEFT: return (Clockwise ? PipePuzzle_Direction.UP : PipePuzzle_Direction.DOWN);
			default: return PipePuzzle_Direction.UP;
		}
	}

	/// <summary>
	/// A value other than the four sides is treated as UP and gives DOWN.
	/// </summary>
	public static PipePuzzle_Direction GetOppositeDirection(PipePuzzle_Direction Point)
	{
		switch(Point)
		{
			default:
			case PipePuzzle_Direction.UP: return PipePuzzle_Direction.DOWN;
			case PipePuzzle_Direction.RIGHT: return PipePuzzle_Direction.LEFT;
			case PipePuzzle_Direction.DOWN: return PipePuzzle_Direction.UP;
			case PipePuzzle_Direction.LEFT: return PipePuzzle_Direction.RIGHT;
		}
	}
}
#endregion EPipePuzzleHelpers
