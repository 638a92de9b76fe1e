/*
 * Draws a jittering lightning line between this object and a paired end object, and kills any
 * tagged player or enemy that crosses it. Awake reads the world positions of the child "Point" and
 * "DrawPoint" objects on both ends once and sizes the line renderer. Start waits
 * timeToStartWorking, then runs a loop that shows the line for coilOnTime and hides it for
 * coilOffTime. Update acts only while the line is shown: it moves the inner vertices, scrolls the
 * texture and tests for hits. A static counter shared by every instance limits how many coils play
 * their loop sound at once.
 */
using UnityEngine;
using System.Collections;

public class CoilStart : MonoBehaviour {
  [SerializeField] private float timeToStartWorking;
  [SerializeField] private GameObject coilEnd;
  [SerializeField] private PlayerArea area;

  [SerializeField] private float coilOnTime = 1f;
  [SerializeField] private float coilOffTime = 1f;
  [SerializeField] private int lightingDetail = 1;
  [SerializeField] private float arcScale = 1f;
  private float lightningThickness = 0.5f;
  /// <summary>
  /// The Point pair is used only as the fallback hit test. The DrawPoint pair is where the line is
  /// drawn and first tested. All four are captured once in Awake, so moving either end later leaves
  /// the arc where it was.
  /// </summary>
  private Vector3 startPont = Vector3.zero;
  private Vector3 endPoint = Vector3.zero;
  private Vector3 startDrawPont = Vector3.zero;
  private Vector3 endDrawPoint = Vector3.zero;

  private bool activated = true;
  private AudioSource myAudio;

  /// <summary>
  /// Shared by all coils. It goes up in PlayCoilLoopSound and down wherever playingLoop changes
  /// from true to false, so the two must always change together.
  /// </summary>
  public static int NumberOfCoilSounds = 0;

  private LineRenderer lineRender;
  private int vertexCount;
  private float textureTimer;
  private Renderer myRenderer;
  private bool playingLoop = false;

  public void Awake(){
    myAudio = audio;

    // Returning here leaves lineRender null, so Update's null check keeps this coil from drawing
    // or testing hits.
    if(coilEnd == null){
      Debug.LogError("A Coil start gameobject needs an end Coil!", gameObject);
      return;
    }

    startPont = transform.FindChild("Point").transform.position;
    endPoint = coilEnd.transform.FindChild("Point").transform.position;
    startDrawPont = transform.FindChild("DrawPoint").transform.position;
    endDrawPoint = coilEnd.transform.FindChild("DrawPoint").transform.position;

    lineRender = GetComponentInChildren<LineRenderer>();
    lineRender.enabled = false;
    lineRender.SetWidth(lightningThickness, lightningThickness);
    lineRender.useWorldSpace = true;

    if(lightingDetail < 0){
      lightingDetail = 0;
    }

    // Gives one segment per localScale.x of distance, plus 1 + lightingDetail, with a minimum of
    // 2. Example: draw points 6 apart, scale.x 2 and detail 1 give 6/2 + 1 + 1 = 5, so the line
    // gets 6 vertices: 2 pinned ends and 4 jittered ones.
    vertexCount = Mathf.Max(2, (int)((startDrawPont - endDrawPoint).magnitude/transform.localScale.x) + 1 + lightingDetail);
    lineRender.SetVertexCount(vertexCount+1);
    myRenderer = GetComponentInChildren<Renderer>();
    // The texture tiles 0.45 per segment horizontally and shows a quarter vertically, so Update's
    // 0.25 offset steps cycle through four bands every 0.07 s.
    myRenderer.material.mainTextureScale = new Vector2(0.45f * (vertexCount - 1), 0.25f);
  }

  public IEnumerator Start(){
    if(((GameManager) FindObjectOfType(typeof(GameManager))).LevelsDecoType[ StatsManager.GetCurrentLevel() ] == LevelDecoType.Elite){
      SwitchTextureToElite();
    }

    if(activated){
      yield return new WaitForSeconds(timeToStartWorking);
      StartCoroutine( TrapCoroutine() );
    }
  }

  public void Update(){
    if(lineRender != null && lineRender.enabled){
      textureTimer += Time.deltaTime;
      if(textureTimer > 0.07f) {
        textureTimer = 0f;
        myRenderer.material.mainTextureOffset = new Vector2(0,(myRenderer.material.mainTextureOffset.y + 0.25f)%1);
      }

      // Rebuilt every visible frame. Index 0 and index vertexCount are pinned to the draw points.
      // Each inner vertex sits at fraction i/vertexCount along the straight path before it is
      // displaced.
      for(int i = 0; i < vertexCount + 1; i++){
        if(i == 0) {
          lineRender.SetPosition(i, startDrawPont);
        }else if(i == vertexCount){
          lineRender.SetPosition(i, endDrawPoint);
        }else{
          Vector3[] path = new Vector3[]{ startDrawPont, endDrawPoint };
          Vector3 pos = iTween.PointOnPath(path, (float)i/(float)vertexCount);

          float displacement = transform.localScale.x/20 * arcScale;

          // The jitter runs across the arc: a level arc (equal y) moves in y, any other arc moves
          // in x. With scale.x 2 and arcScale 1, the displacement is 2/20 = 0.1 either way.
          if(Mathf.Approximately(startDrawPont.y, endDrawPoint.y) ){
            pos += new Vector3(0, Random.Range(-displacement, displacement), 0);
          }else{
            pos += new Vector3(Random.Range(-displacement, displacement), 0, 0);
          }

          lineRender.SetPosition(i, pos);
        }
      }

      RaycastHit hit;
      // The hit test follows the straight segment, not the jittered vertices, and counts only the
      // first collider hit. The Point pair is tried only when the draw segment hits nothing.
      if(Physics.Linecast(startDrawPont, endDrawPoint, out hit)){
        if(hit.transform.CompareTag("Player") || hit.transform.CompareTag("Enemy")) {
          if(hit.transform.GetComponent<Player>() != null){
            hit.transform.GetComponent<Player>().Die( DeathReason.Voltage );
          }
          if(hit.transform.GetComponent<Enemy>() != null){
            hit.transform.GetComponent<Enemy>().Die();
          }
        }
      }else if(Physics.Linecast(startPont, endPoint, out hit)){
        if(hit.transform.CompareTag("Player") || hit.transform.CompareTag("Enemy")) {

          if(hit.transform.GetComponent<Player>() != null){
            hit.transform.GetComponent<Player>().Die( DeathReason.Voltage );
          }
          if(hit.transform.GetComponent<Enemy>() != null){
            hit.transform.GetComponent<Enemy>().Die();
          }
        }
      }
    }
  }

  public void OnDrawGizmos(){
    if(coilEnd != null){
      Gizmos.color = Color.yellow;
      Gizmos.DrawLine(transform.position, coilEnd.transform.position);
    }
  }

  public void Reset() {
    activated = false;
    // Stops the cycle, gives back the sound slot and hides the line, as Deactivate does.
    StopAllCoroutines();
    if(playingLoop){
      playingLoop = false;
      NumberOfCoilSounds--;
      myAudio.Stop();
    }
    lineRender = GetComponentInChildren<LineRenderer>();
    lineRender.enabled = false;
  }

  /// <summary>
  /// Stops this object's iTween tweens and reruns Start, so the start delay is waited again before
  /// the on/off loop resumes.
  /// </summary>
  public void Activate() {
    activated = true;
    iTween.Stop(gameObject);
    StartCoroutine(Start());
  }

  /// <summary>
  /// The sound slot is released before StopAllCoroutines, because a stopped TrapCoroutine never
  /// reaches its own release.
  /// </summary>
  public void Deactivate(){
    if(playingLoop){
      playingLoop = false;
      NumberOfCoilSounds--;
      myAudio.Stop();
    }

    activated = false;
    iTween.Stop(gameObject);
    StopAllCoroutines();

    lineRender = GetComponentInChildren<LineRenderer>();
    lineRender.enabled = false;
  }

  private IEnumerator TrapCoroutine() {
    while(true){
      // activated is checked at the top of the loop and again after the on phase, so deactivation
      // takes effect at the next check. A coilOffTime of zero or less skips the off wait.
      if(!activated){break;}
      lineRender.enabled = true;
      PlayCoilLoopSound();
      yield return new WaitForSeconds( coilOnTime );
      lineRender.enabled = false;
      myAudio.Stop();

      // The slot is given back at the end of every on phase, so other coils can claim it on their
      // next cycle.
      if(playingLoop){
        playingLoop = false;
        NumberOfCoilSounds--;
      }

      if(!activated){break;}
      if(coilOffTime > 0f){
        yield return new WaitForSeconds( coilOffTime );
      }
    }
  }

  public void PlayCoilLoopSound(){
    // The loop sound plays only when three things hold: the sound setting is on (an unset setting
    // counts as on), a slot is free under AudioManager's limit, and the player's current area is
    // this coil's area. Otherwise this on phase is silent.
    if(PlayerPrefs.GetInt("SoundON", 1) == 1 && NumberOfCoilSounds < AudioManager.Instance.MaxNumberOfCoilSounds && area == Player.CurrentArea){
      playingLoop = true;
      NumberOfCoilSounds++;
      myAudio.volume = AudioManager.Instance.CoilSoundVolume;
      myAudio.Play();
    }
  }	

  public void SwitchTextureToElite(){
    // Both ends tint their first child renderer's material black.
    gameObject.GetComponentInChildren<Renderer>().material.color = Color.black;
    if(coilEnd != null){
      coilEnd.GetComponentInChildren<Renderer>().material.color = Color.black;
    }
  }
}
