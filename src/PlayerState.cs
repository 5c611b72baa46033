/*
 * Tracks the player's size and carried shell, and reacts to pickups and enemies. Touching a
 * collectible either takes it as the new shell, swapping the visible model and playing a sound, or
 * refuses it with a hint. Touching an enemy trigger without a shell ends the game. Each frame
 * without a shell it refreshes the pickup hint, and Reset restores the size, scale and position
 * recorded in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using Arugula;
using Arugula.Audio;
using TMPro;
using Random = UnityEngine.Random;

public class PlayerState : MonoBehaviour
{
	public int PlayerSize { get; private set; } = 1;
	public float SpeedModifier { get; private set; } = 1;
	[PhonicSound]
	public string shellSound;
	[PhonicSound]
	public string trashSound;
	[PhonicSound]
	public string nopeSound;
	[PhonicSound]
	public string growSound;
	[PhonicSound]
	public string deadSound;
	public HintDisplay hints;
	public GameObject[] shellStates;
	public GameObject shell;
	public GameObject collectEffect;
	public GameObject growthEffect;
	private float currentShellValue;
	
	private Vector3 homePos;
	private Vector3 initialScale;
	private const int GROWTH_INCREMENT = 1;
	
	public bool IsShelled => shell.activeInHierarchy;
	

	#region Unity Functions
	private void Awake()
	{
		initialScale = transform.localScale;
		ToggleShell(false);
		homePos = transform.position;
	}
	#endregion
	
	public void ToggleShell(bool show)
	{
		shell.SetActive(show);

			
		if (!show)
		{
			SpeedModifier = 1;
			// Negative infinity lets a collectible of any value beat having no shell.
			currentShellValue = Mathf.NegativeInfinity;
		}
			
	}
	public void Grow()
	{
		Phonic.Play(growSound);
		growthEffect.SetActive(true);
		// The growth compounds: after three calls the scale is 1.05^3, about 1.158 times the
		// original.
		transform.localScale *= 1.05f;
		PlayerSize += GROWTH_INCREMENT;
	}

	public void Reset()
	{
		ToggleShell(false);
		PlayerSize = 1;
		transform.localScale = initialScale;
		transform.rotation = Quaternion.identity;
		transform.position = homePos;
	}

	private List<GameObject> validPickups;
	
	#region Unity Functions
	private void Update()
	{
		if (!IsShelled)
		{
			var items = ItemSpawner.Instance.GetValidPickups(PlayerSize);
			validPickups = items;
			if (items.Count == 0)
			{
				hints.HideHint();
			}
			else
			{
				foreach (var item in items)
				{
					// The hint is set when any valid pickup lies within 5 units; if pickups exist
					// but none is that close, the current hint is left unchanged.
					if (Vector3.Distance(item.transform.position, transform.position) <= 5f)
					{
						hints.SetHint(HintDisplay.HintState.JustRight, true);
						break;
					}
				}
			}
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		var collectible = collision.gameObject.GetComponent <CollectibleItem>();
		if (collectible != null)
		{
			// Items smaller than the player are refused; an equal size passes.
			if (PlayerSize > collectible.Size)
			{
				hints.SetHint(HintDisplay.HintState.TooSmall, true);
				Phonic.Play(nopeSound);
			}
			else if (currentShellValue < collectible.Value)
			{
				currentShellValue = collectible.Value;
				collectible.ReturnToPool();
					
				ToggleShell(true);
				// make new shell visual appear
				for (int i = 0; i < shellStates.Length; ++i)
				{
					shellStates[i].SetActive(i == collectible.modelIndex);
				}
				collectEffect.SetActive(true);
					
				// A value of exactly 0 also plays the trash sound.
				if (collectible.Value > 0)
				{
					Phonic.Play(shellSound);
				}
				else
				{
					Phonic.Play(trashSound);
				}
			}
			else
			{
				hints.SetHint(HintDisplay.HintState.AlreadyHaveOne, true);
				Phonic.Play(nopeSound);
			}

			// Recomputed after every collectible contact: only a shell with a negative value slows
			// the player to a quarter of normal speed.
			if (IsShelled && currentShellValue < 0)
			{
				SpeedModifier = 0.25f;
			}
			else
			{
				SpeedModifier = 1;
			}
			
		}
		
	}

	private void OnTriggerEnter(Collider other)
	{
		var playing = GameManager.Instance.IsPlaying;
		var isEnemy = other.gameObject.CompareTag("Enemy");
		if (playing && isEnemy && !IsShelled)
		{
			Phonic.Play(deadSound);
			GameManager.Instance.EndGame();
		}
	}
	#endregion
	
		


}
