using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One gem of the board. It moves to MoveTo and then rests with MoveTo = BadPosition; a drag on it
/// asks the board for a swap with the neighbour in the drag direction.
/// </summary>
public class Block : MonoBehaviour, IDragHandler, IEndDragHandler
{
	public Sprite[] sprites; // one per block type
	public float speed = 10f; // board units per second
	public float shakeAmplitude = 0.05f;

	private bool shaking;
	private bool dragging;
	private GridPosition dragTarget;

	public GridPosition Position { get; set; }
	public GridPosition MoveTo { get; set; } = GridPosition.BadPosition;
	public int Type { get; set; }

	public void UpdateBlockSprite()
	{
		GetComponent<Image>().sprite = sprites[Type];
	}

	public void Destroy()
	{
		AManager<BattleController>.Instance.BlockDestroyVFX(transform.position, Type);
		Destroy(gameObject);
	}

	/// <summary>
	/// A new block starts above the board and drops into its cell.
	/// </summary>
	public void Fall()
	{
		BoardGrid board = AManager<BoardGrid>.Instance;
		transform.position = new Vector3(board.XOffset * Position.x, board.YOffset * board.Height);
		MoveTo = Position;
	}

	/// <summary>
	/// Drops the block off the board and removes it.
	/// </summary>
	public void FallDown()
	{
		MoveTo = GridPosition.BadPosition;
		StartCoroutine(FallDownRoutine());
	}

	public void Shake()
	{
		shaking = true;
	}

	public void DontShake()
	{
		shaking = false;
		if (MoveTo == GridPosition.BadPosition)
			transform.position = CellPosition(Position);
	}

	public void OnDrag(PointerEventData eventData)
	{
		BoardController board = AManager<BattleController>.Instance.BoardController;
		if (!dragging)
		{
			dragging = true;
			board.BeginDrag(Position);
		}

		Vector2 d = eventData.delta;
		dragTarget = Mathf.Abs(d.x) > Mathf.Abs(d.y)
			? new GridPosition(Position.x + Math.Sign(d.x), Position.y)
			: new GridPosition(Position.x, Position.y + Math.Sign(d.y));
		board.OnDrag(dragTarget);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		dragging = false;
		AManager<BattleController>.Instance.BoardController.OnEndDrag(dragTarget);
	}

	private void Update()
	{
		if (MoveTo != GridPosition.BadPosition)
		{
			Vector3 target = CellPosition(MoveTo);
			Vector3 d = target - transform.position;
			float step = speed * AManager<BoardGrid>.Instance.YOffset * Time.deltaTime;
			if (d.magnitude <= step)
			{
				transform.position = target;
				MoveTo = GridPosition.BadPosition;
			}
			else
			{
				transform.position = transform.position + d.normalized * step;
			}
		}
		else if (shaking)
		{
			transform.position = CellPosition(Position) + new Vector3((float)Math.Sin(Time.time * 40f) * shakeAmplitude, 0);
		}
	}

	private IEnumerator FallDownRoutine()
	{
		float end = Time.time + 1f;
		while (Time.time < end)
		{
			transform.position = transform.position + new Vector3(0, -speed * Time.deltaTime);
			yield return null;
		}

		Destroy(gameObject);
	}

	private Vector3 CellPosition(GridPosition gp)
	{
		BoardGrid board = AManager<BoardGrid>.Instance;
		return new Vector3(board.XOffset * gp.x, board.YOffset * gp.y);
	}
}
