/*
 * Shows a value as the fill of the Image on the same object, and can recolour it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
	private Image progressBar;
	private const float warningThreshold = 50;
	private const float dangerThreshold = 90;

	private float _currentValue;
	public float currentValue
	{
		get {
			return _currentValue;
		}
		// Awake must have run first, since it fetches the Image.
		set {
			_currentValue = value;
			progressBar.fillAmount = _currentValue;
		}
	}
	private void Awake()
	{

		progressBar = GetComponent<Image>();
		currentValue = 0;
	}
	
	public void SetBarColor(Color c)
	{
		progressBar.color = c;
	}
}
