// Stand-in for the iTween tweening library: each tween is an iTween component on the tweened object, run by the frame loop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInSine, easeOutSine, easeInOutSine, easeInBack, easeOutBack, easeInOutBack, easeOutExpo, easeInOutExpo }
	public enum LoopType { none, loop, pingPong }

	const float DefaultTime = 1f;
	const EaseType DefaultEase = EaseType.easeOutExpo;

	// What a tween changes.
	enum Method { MoveTo, MoveBy, ScaleTo, RotateTo, RotateBy, Fade, Audio, Value, PunchScale, PunchPosition, Shake, Stab }

	// The overlay made by CameraFadeAdd.
	static GameObject cameraFade;

	// One tween's state: plain fields, so a copied object copies its tweens.
	Method method;
	string type;            // tweens of one type on one object replace each other when they start
	Hashtable args;
	float time, delay, elapsed, lastRealtime;
	EaseType easeType;
	LoopType loopType;
	bool isLocal, ignoreTimeScale, includeChildren, started, stopped, reverse;
	Vector3 startVector, endVector, appliedVector;
	float startFloat, endFloat, currentValue;
	bool fromValueSet;      // ScaleFrom/FadeFrom: start and end were fixed when called
	Renderer[] renderers;
	float[] startAlphas, endAlphas;
	AudioSource audioSource;
	float startPitch, endPitch;

	// ---- Hash ----

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		// iTween's Hash behaves differently. For an odd number of arguments it logs an error and
		// returns null, and it adds each pair with Hashtable.Add, so a repeated key throws. This
		// stub instead drops a trailing unpaired argument and lets a later pair overwrite an
		// earlier one. It also casts each key to string, so a key that is not a string throws
		// here.
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[(string)args[i]] = args[i + 1];
		return table;
	}

	// ---- Move ----

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.MoveTo, "move");
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.MoveBy, "move");
	}

	public static void MoveAdd(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.MoveBy, "move");
	}

	// Called every frame: steps the object toward the position, taking about "time" seconds.
	public static void MoveUpdate(GameObject target, Vector3 position, float time)
	{
		Transform t = target.transform;
		t.position = Vector3.Lerp(t.position, position, UpdateFraction(time));
	}

	// ---- Scale ----

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.ScaleTo, "scale");
	}

	// Sets the scale given now and tweens back to the current one.
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		args = Normalize(args);
		Transform t = target.transform;
		Vector3 original = t.localScale;
		Vector3 from = TargetVector(args, "scale", original, TransformKind.Scale);
		t.localScale = from;
		iTween tween = Launch(target, args, Method.ScaleTo, "scale");
		tween.startVector = from;
		tween.endVector = original;
		tween.fromValueSet = true;
	}

	public static void ScaleUpdate(GameObject target, Vector3 scale, float time)
	{
		Transform t = target.transform;
		t.localScale = Vector3.Lerp(t.localScale, scale, UpdateFraction(time));
	}

	// ---- Rotate ----

	public static void RotateTo(GameObject target, Vector3 rotation, float time)
	{
		RotateTo(target, Hash("rotation", rotation, "time", time));
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.RotateTo, "rotate");
	}

	// Amounts are in full turns.
	public static void RotateBy(GameObject target, Hashtable args)
	{
		args = Normalize(args);
		Vector3 turns = TargetVector(args, "amount", Vector3.zero, TransformKind.None);
		args["amount"] = turns * 360f;
		args.Remove("x"); args.Remove("y"); args.Remove("z");
		Launch(target, args, Method.RotateBy, "rotate");
	}

	// Amounts are in degrees.
	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.RotateBy, "rotate");
	}

	// ---- Fade (alpha of the renderers' material colour) ----

	public static void FadeTo(GameObject target, float alpha, float time)
	{
		FadeTo(target, Hash("alpha", alpha, "time", time));
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.Fade, "color");
	}

	// Sets the alpha given now and fades back to the current one.
	public static void FadeFrom(GameObject target, float alpha, float time)
	{
		iTween tween = Launch(target, Hash("alpha", alpha, "time", time), Method.Fade, "color");
		tween.CollectRenderers();
		Renderer[] rs = tween.renderers;
		tween.startAlphas = new float[rs.Length];
		tween.endAlphas = new float[rs.Length];
		for (int i = 0; i < rs.Length; i++) {
			tween.startAlphas[i] = alpha;
			tween.endAlphas[i] = rs[i].material.color.a;
			SetAlpha(rs[i], alpha);
		}
		tween.fromValueSet = true;
	}

	// ---- Value, audio, punch, shake, stab ----

	// Tweens a number and sends it to "onupdate" each frame.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.Value, "value");
	}

	// Tweens "volume" and "pitch" of "audiosource" (default: the object's AudioSource).
	public static void AudioTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Method.Audio, "audio");
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Method.PunchScale, "punchscale");
	}

	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Method.PunchPosition, "punchposition");
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Method.Shake, "shake");
	}

	// Plays "audioclip" once through "audiosource" (default: the object's, added if missing) after "delay".
	public static void Stab(GameObject target, Hashtable args)
	{
		args = Normalize(args);
		if (Number(args, "delay", 0f) > 0f) {
			Launch(target, args, Method.Stab, "stab");
			return;
		}
		PlayStab(target, args);
	}

	// ---- Stop ----

	// Removes every tween of the object.
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.Dispose();
	}

	// ---- Paths ----

	// Point at percent (0..1) along a smooth curve through the path's points.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length == 1) return path[0];
		int segments = path.Length - 1;
		float p = Mathf.Clamp01(percent) * segments;
		int i = Mathf.Min((int)p, segments - 1);
		float t = p - i;
		Vector3 p1 = path[i], p2 = path[i + 1];
		Vector3 p0 = i > 0 ? path[i - 1] : p1 - (p2 - p1);
		Vector3 p3 = i + 2 < path.Length ? path[i + 2] : p2 + (p2 - p1);
		// Catmull-Rom spline through p1..p2.
		return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
	}

	// ---- Camera fade: a full-screen overlay object whose alpha the fade changes ----

	public static Texture2D CameraTexture(Color color)
	{
		// The colour argument is ignored and the texture is 1 by 1, whereas iTween's own
		// CameraTexture fills a screen-sized texture with that colour.
		Texture2D texture = new Texture2D(1, 1);
		texture.Apply();
		return texture;
	}

	public static GameObject CameraFadeAdd()
	{
		return CameraFadeAdd(CameraTexture(Color.black));
	}

	// Adds the overlay (clear at first) or returns the one already there.
	public static GameObject CameraFadeAdd(Texture2D texture)
	{
		if (cameraFade != null) return cameraFade;
		cameraFade = new GameObject("iTween Camera Fade");
		cameraFade.transform.position = new Vector3(0.5f, 0.5f, 1000f);
		Renderer overlay = cameraFade.AddComponent<MeshRenderer>();
		overlay.material.mainTexture = texture;
		overlay.material.color = new Color(1f, 1f, 1f, 0f);
		Debug.Log("iTween: camera fade overlay added");
		return cameraFade;
	}

	public static void CameraFadeDepth(int depth)
	{
		if (cameraFade == null) return;
		Vector3 p = cameraFade.transform.position;
		cameraFade.transform.position = new Vector3(p.x, p.y, depth);
	}

	// Covers the screen at the given alpha now and clears it over time.
	public static void CameraFadeFrom(float amount, float time)
	{
		if (cameraFade == null) {
			Debug.LogWarning("iTween: CameraFadeFrom without CameraFadeAdd");
			return;
		}
		FadeFrom(cameraFade, amount, time);
	}

	// ---- Making a tween ----

	static iTween Launch(GameObject target, Hashtable args, Method method, string type)
	{
		args = Normalize(args);
		iTween tween = target.AddComponent<iTween>();
		tween.method = method;
		tween.type = type;
		tween.args = args;
		tween.time = Number(args, "time", DefaultTime);
		tween.delay = Number(args, "delay", 0f);
		tween.easeType = Ease(args);
		tween.loopType = Loop(args);
		tween.isLocal = Flag(args, "islocal", false);
		tween.ignoreTimeScale = Flag(args, "ignoretimescale", false);
		tween.includeChildren = Flag(args, "includechildren", true);
		tween.lastRealtime = Time.realtimeSinceStartup;
		return tween;
	}

	// A case-insensitive copy of the caller's table.
	static Hashtable Normalize(Hashtable args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		if (args != null)
			foreach (DictionaryEntry e in args) table[e.Key.ToString()] = e.Value;
		return table;
	}

	static float Number(Hashtable args, string key, float fallback)
	{
		object v = args[key];
		return v == null ? fallback : Convert.ToSingle(v);
	}

	static bool Flag(Hashtable args, string key, bool fallback)
	{
		object v = args[key];
		if (v == null) return fallback;
		if (v is string) return bool.Parse((string)v);
		return Convert.ToBoolean(v);
	}

	static EaseType Ease(Hashtable args)
	{
		object v = args["easetype"];
		if (v == null) return DefaultEase;
		if (v is string) return (EaseType)Enum.Parse(typeof(EaseType), (string)v, true);
		return (EaseType)v;
	}

	static LoopType Loop(Hashtable args)
	{
		object v = args["looptype"];
		if (v == null) return LoopType.none;
		if (v is string) return (LoopType)Enum.Parse(typeof(LoopType), (string)v, true);
		return (LoopType)v;
	}

	enum TransformKind { None, Position, Scale, Rotation }

	// The vector under key (a Vector3, or a Transform's matching value), with "x"/"y"/"z" overriding single axes of it or of current.
	static Vector3 TargetVector(Hashtable args, string key, Vector3 current, TransformKind kind)
	{
		Vector3 v = current;
		object o = args[key];
		if (o is Vector3) v = (Vector3)o;
		else if (o is Transform) {
			Transform t = (Transform)o;
			v = kind == TransformKind.Scale ? t.localScale : kind == TransformKind.Rotation ? t.eulerAngles : t.position;
		}
		if (args.ContainsKey("x")) v.x = Number(args, "x", v.x);
		if (args.ContainsKey("y")) v.y = Number(args, "y", v.y);
		if (args.ContainsKey("z")) v.z = Number(args, "z", v.z);
		return v;
	}

	static float UpdateFraction(float time)
	{
		return time <= 0f ? 1f : Mathf.Clamp01(Time.deltaTime / time);
	}

	// ---- Running ----

	void Update()
	{
		if (stopped) return;
		float dt;
		if (ignoreTimeScale) {
			float now = Time.realtimeSinceStartup;
			dt = now - lastRealtime;
			lastRealtime = now;
		} else {
			dt = Time.deltaTime;
		}

		if (!started) {
			if (delay > 0f) {
				delay -= dt;
				if (delay > 0f) return;
			}
			Begin();
			if (stopped) return;
		}

		elapsed += dt;
		bool done = time <= 0f || elapsed >= time - 0.0001f;
		float percent = done ? 1f : elapsed / time;
		Apply(reverse ? 1f - percent : percent);
		Callback("onupdate");
		if (!done) return;

		switch (loopType) {
		case LoopType.none:
			Callback("oncomplete");
			Dispose();
			break;
		case LoopType.loop:
			elapsed = 0f;
			appliedVector = Vector3.zero;
			break;
		case LoopType.pingPong:
			elapsed = 0f;
			reverse = !reverse;
			break;
		}
	}

	// Captures start and end values once the delay is over.
	void Begin()
	{
		started = true;
		foreach (iTween other in gameObject.GetComponents<iTween>())
			if (other != this && other.started && !other.stopped && other.type == type && type != "value" && type != "stab")
				other.Dispose();

		Transform t = transform;
		switch (method) {
		case Method.MoveTo:
			startVector = isLocal ? t.localPosition : t.position;
			endVector = TargetVector(args, "position", startVector, TransformKind.Position);
			break;
		case Method.MoveBy:
		case Method.RotateBy:
		case Method.PunchScale:
		case Method.PunchPosition:
		case Method.Shake:
			endVector = TargetVector(args, "amount", Vector3.zero, TransformKind.None);
			break;
		case Method.ScaleTo:
			if (!fromValueSet) {
				startVector = t.localScale;
				endVector = TargetVector(args, "scale", startVector, TransformKind.Scale);
			}
			break;
		case Method.RotateTo:
			startVector = isLocal ? t.localEulerAngles : t.eulerAngles;
			endVector = TargetVector(args, "rotation", startVector, TransformKind.Rotation);
			// Each axis takes the short way round.
			endVector = new Vector3(startVector.x + Mathf.DeltaAngle(startVector.x, endVector.x),
				startVector.y + Mathf.DeltaAngle(startVector.y, endVector.y),
				startVector.z + Mathf.DeltaAngle(startVector.z, endVector.z));
			break;
		case Method.Fade:
			if (fromValueSet) break;
			CollectRenderers();
			startAlphas = new float[renderers.Length];
			endAlphas = new float[renderers.Length];
			float alpha = Number(args, args.ContainsKey("alpha") ? "alpha" : "amount", 0f);
			for (int i = 0; i < renderers.Length; i++) {
				startAlphas[i] = renderers[i].material.color.a;
				endAlphas[i] = alpha;
			}
			break;
		case Method.Audio:
			audioSource = args["audiosource"] as AudioSource;
			if (audioSource == null) audioSource = GetComponent<AudioSource>();
			if (audioSource == null) {
				Debug.LogWarning("iTween.AudioTo: no AudioSource on " + name);
				Dispose();
				return;
			}
			startFloat = audioSource.volume;
			endFloat = Number(args, "volume", startFloat);
			startPitch = audioSource.pitch;
			endPitch = Number(args, "pitch", startPitch);
			break;
		case Method.Value:
			startFloat = Number(args, "from", 0f);
			endFloat = Number(args, "to", 0f);
			break;
		case Method.Stab:
			PlayStab(gameObject, args);
			Dispose();
			return;
		}
	}

	void CollectRenderers()
	{
		if (includeChildren) {
			renderers = GetComponentsInChildren<Renderer>();
		} else {
			Renderer own = GetComponent<Renderer>();
			renderers = own != null ? new Renderer[] { own } : new Renderer[0];
		}
	}

	static void SetAlpha(Renderer r, float alpha)
	{
		if (r == null) return;
		Color c = r.material.color;
		c.a = alpha;
		r.material.color = c;
	}

	// Sets the tweened property for percent (0..1 of the time, before easing).
	void Apply(float percent)
	{
		float e = Evaluate(easeType, percent);
		Transform t = transform;
		switch (method) {
		case Method.MoveTo: {
				Vector3 v = startVector + (endVector - startVector) * e;
				if (isLocal) t.localPosition = v; else t.position = v;
				break;
			}
		case Method.MoveBy: {
				// Moves in the object's own axes by the change since last frame.
				Vector3 now = endVector * e;
				t.Translate(now - appliedVector);
				appliedVector = now;
				break;
			}
		case Method.ScaleTo:
			t.localScale = startVector + (endVector - startVector) * e;
			break;
		case Method.RotateTo: {
				Vector3 v = startVector + (endVector - startVector) * e;
				if (isLocal) t.localEulerAngles = v; else t.eulerAngles = v;
				break;
			}
		case Method.RotateBy: {
				Vector3 now = endVector * e;
				t.Rotate(now - appliedVector);
				appliedVector = now;
				break;
			}
		case Method.Fade:
			for (int i = 0; i < renderers.Length; i++)
				SetAlpha(renderers[i], startAlphas[i] + (endAlphas[i] - startAlphas[i]) * e);
			break;
		case Method.Audio:
			if (audioSource == null) break;
			audioSource.volume = startFloat + (endFloat - startFloat) * e;
			audioSource.pitch = startPitch + (endPitch - startPitch) * e;
			break;
		case Method.Value:
			currentValue = startFloat + (endFloat - startFloat) * e; // sent with onupdate
			break;
		case Method.PunchScale: {
				Vector3 now = endVector * Punch(percent);
				t.localScale += now - appliedVector;
				appliedVector = now;
				break;
			}
		case Method.PunchPosition: {
				Vector3 now = endVector * Punch(percent);
				t.Translate(now - appliedVector);
				appliedVector = now;
				break;
			}
		case Method.Shake: {
				Vector3 now = Vector3.zero;
				if (percent < 1f) {
					float fall = 1f - percent;
					now = new Vector3(endVector.x * UnityEngine.Random.Range(-1f, 1f), endVector.y * UnityEngine.Random.Range(-1f, 1f), endVector.z * UnityEngine.Random.Range(-1f, 1f)) * fall;
				}
				t.position += now - appliedVector;
				appliedVector = now;
				break;
			}
		}
	}

	// Sends a callback named by args[key] to args[key + "target"] (default this object).
	void Callback(string key)
	{
		string message = args[key] as string;
		if (string.IsNullOrEmpty(message)) return;
		GameObject receiver = args[key + "target"] as GameObject;
		if (receiver == null) receiver = gameObject;
		if (key == "onupdate" && method == Method.Value)
			receiver.SendMessage(message, currentValue, SendMessageOptions.DontRequireReceiver);
		else
			receiver.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		stopped = true;
		Destroy(this);
	}

	static void PlayStab(GameObject target, Hashtable args)
	{
		AudioClip clip = args["audioclip"] as AudioClip;
		AudioSource source = args["audiosource"] as AudioSource;
		if (source == null) source = target.GetComponent<AudioSource>();
		if (source == null) source = target.AddComponent<AudioSource>();
		if (clip == null) {
			Debug.LogWarning("iTween.Stab: no audio clip for " + target.name);
			return;
		}
		source.volume = Number(args, "volume", 1f);
		source.pitch = Number(args, "pitch", 1f);
		source.PlayOneShot(clip);
	}

	// ---- Curves ----

	// Decaying wobble that starts and ends at 0.
	static float Punch(float percent)
	{
		if (percent <= 0f || percent >= 1f) return 0f;
		float fall = 1f - percent;
		return Mathf.Sin(percent * Mathf.PI * 5f) * fall * fall;
	}

	static float Evaluate(EaseType ease, float t)
	{
		const float back = 1.70158f;
		switch (ease) {
		case EaseType.easeInSine:
			return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case EaseType.easeOutSine:
			return Mathf.Sin(t * Mathf.PI / 2f);
		case EaseType.easeInOutSine:
			return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
		case EaseType.easeInBack:
			return t * t * ((back + 1f) * t - back);
		case EaseType.easeOutBack: {
				float u = t - 1f;
				return 1f + u * u * ((back + 1f) * u + back);
			}
		case EaseType.easeInOutBack: {
				float s = back * 1.525f;
				if (t < 0.5f) {
					float u = 2f * t;
					return u * u * ((s + 1f) * u - s) / 2f;
				} else {
					float u = 2f * t - 2f;
					return (u * u * ((s + 1f) * u + s) + 2f) / 2f;
				}
			}
		case EaseType.easeOutExpo:
			return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInOutExpo:
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
		default:
			return t;
		}
	}
}
