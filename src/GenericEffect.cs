using UnityEngine;

/// <summary>
/// One pooled instance of an effect prefab. Start shows it facing the camera, rolled by the angle;
/// Animate, called every frame, hides it once lifeTime has passed. TimeStamp is its age.
/// </summary>
public class GenericEffect
{
	private float _lifeTime;
	private GameObject _instance;
	private float _age;
	private bool _playing;

	public GenericEffect(float lifeTime, GameObject prefab)
	{
		_lifeTime = lifeTime;
		_instance = Object.Instantiate(prefab) as GameObject;
		_instance.SetActiveRecursively(false);
	}

	public float TimeStamp
	{
		get { return _age; }
	}

	public void Start(float angle, Vector3 position)
	{
		Transform cameraTransform = Camera.main.transform;
		Transform effectTransform = _instance.transform;
		effectTransform.position = position;
		effectTransform.LookAt(position + cameraTransform.rotation * Vector3.back, cameraTransform.rotation * Vector3.up);
		effectTransform.Rotate(new Vector3(0.0f, 0.0f, angle - 90.0f), Space.Self);

		_instance.SetActiveRecursively(true);
		Animation animation = _instance.GetComponent<Animation>();
		if (animation != null)
			animation.Play();
		_age = 0.0f;
		_playing = true;
	}

	public void Animate()
	{
		if (!_playing)
			return;
		_age += Time.deltaTime;
		if (_age >= _lifeTime)
			Hide();
	}

	public bool Finished()
	{
		return !_playing;
	}

	public void Hide()
	{
		_playing = false;
		_instance.SetActiveRecursively(false);
	}
}
