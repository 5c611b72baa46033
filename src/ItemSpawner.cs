/*
 * Fills two pools of 30 inactive objects in Awake, one of shells and one of trash. While a round
 * is playing, each pool drops items on its own random timer at random x/z points. Trash timers use
 * doubled bounds. A drop takes the first inactive object it finds, or adds a new instance. Reset
 * returns every item and restores maxSize and the timers. GetValidPickups lists active items at
 * least a given size. GameManager calls InitialDrop and Reset and raises maxSize.
 */
using Arugula.Audio;
using System.Collections.Generic;
using UnityEngine;

public class ItemSpawner : MonoBehaviour
{
    [PhonicSound]
    public string dropSound;

    public static ItemSpawner Instance;

    public float xRadius;
    public float zRadius;
    [Range(0, 10)]
    public float minSpawnInterval;
    [Range(0, 10)]
    public float maxSpawnInterval;

    public GameObject[] shellPrefabs;
    public GameObject[] trashPrefabs;
    /// <summary>
    /// This sets the initial count of each pool and the number of entries each drop scans.
    /// </summary>
    private const int maxPoolSize = 30;
    private List<GameObject> shellPool;
    private List<GameObject> trashPool;

    public int minSize = 1;
    public int maxSize = 3;

    private float currentShellTime;
    private float currentShellInterval;

    private float currentTrashTime;
    private float currentTrashInterval;

    private GameObject currentShell;
    private GameObject currentTrash;

    /// <summary>
    /// This keeps the inspector value of maxSize so that Reset can undo the increases GameManager
    /// makes each round.
    /// </summary>
    private int startMax;

    const float TORQUE = 200.0f;
    const float SHELL_LIFESPAN = 20.0f;

    private void Awake()
    {
        Instance = this;
        startMax = maxSize;
        currentShellTime = 0;
        currentShellInterval = GetNewInterval(minSpawnInterval, maxSpawnInterval);
        // Trash waits twice as long: a shell range of 2–5 s gives trash 4–10 s.
        currentTrashInterval = GetNewInterval(minSpawnInterval * 2, maxSpawnInterval * 2);

        shellPool = new List<GameObject>();
        for (int i = 0; i < maxPoolSize; i++)
        {
            // Each slot gets a random prefab, so the mix of shell types is fixed at Awake.
            var shell = Instantiate(shellPrefabs[Random.Range(0, shellPrefabs.Length)]);
            shellPool.Add(shell);
            shell.SetActive(false);
        }

        trashPool = new List<GameObject>();
        for (int i = 0; i < maxPoolSize; i++)
        {
            var trash = Instantiate(trashPrefabs[Random.Range(0, trashPrefabs.Length)]);
            trashPool.Add(trash);
            trash.SetActive(false);
        }
    }

    private void Update()
    {
        if (GameManager.Instance.IsPlaying)
        {
            currentShellTime += Time.deltaTime;
            if (currentShellTime >= currentShellInterval)
            {
                // Integer Random.Range excludes its maximum: with minSize 1 and maxSize 3, shells
                // are size 1 or 2. If the two are equal, minSize is returned.
                DropShell(Random.Range(minSize, maxSize), SHELL_LIFESPAN);
                // The timer restarts from zero, so any overshoot past the interval is dropped.
                currentShellTime = 0f;
                currentShellInterval = GetNewInterval(minSpawnInterval, maxSpawnInterval);
            }

            currentTrashTime += Time.deltaTime;
            if (currentTrashTime >= currentTrashInterval)
            {
                // Trash sizes are shifted up by one: with the same bounds they are 2 or 3.
                DropTrash(Random.Range(minSize+1, maxSize+1));
                currentTrashTime = 0;
                currentTrashInterval = GetNewInterval(minSpawnInterval * 2, maxSpawnInterval * 2);
            }
        }
    }

    private float GetNewInterval(float min, float max)
    {
        return Random.Range(min, max);
    }

    private void DropShell(int size, float lifespan)
    {
        currentShell = null;
        for (int i = 0; i < maxPoolSize; i++)
        {
            if (!shellPool[i].activeInHierarchy)
            {
                currentShell = shellPool[i];
                break;
            }
        }

        // When no scanned entry is inactive, a new instance is created and added to the pool.
        if (currentShell == null)
        {
            currentShell = Instantiate(shellPrefabs[Random.Range(0, shellPrefabs.Length)]);
            shellPool.Add(currentShell);
            currentShell.SetActive(false);
        }

        // The x and z offsets are measured from the world origin, not from the spawner; only the
        // height comes from the spawner.
        var pos = new Vector3(Random.Range(-xRadius, xRadius), gameObject.transform.position.y, Random.Range(-zRadius, zRadius));
        // Shell value is ten per size step: size 2 is worth 20.
        currentShell.GetComponent<CollectibleItem>().Initialize(size*10, size, lifespan);
        currentShell.transform.position = pos;
        // The item is positioned and initialized before activation, so it appears with its new
        // size at the new spot.
        currentShell.SetActive(true);
        var rb = currentShell.GetComponent<Rigidbody>();
        // Each axis gets an impulse torque of up to 200 either way, so items tumble as they fall.
        var tq = new Vector3(Random.Range(-TORQUE, TORQUE), Random.Range(-TORQUE, TORQUE), Random.Range(-TORQUE, TORQUE));
        rb.AddTorque(tq, ForceMode.Impulse);
        Phonic.Play(dropSound, Phonic.Pitch(Random.Range(.8f, 1.2f)));
    }

    private void DropTrash(int size)
    {
        currentTrash = null;
        for (int i = 0; i < maxPoolSize; i++)
        {
            if (!trashPool[i].activeInHierarchy)
            {
                currentTrash = trashPool[i];
                break;
            }
        }

        if (currentTrash == null)
        {
            currentTrash = Instantiate(trashPrefabs[Random.Range(0, trashPrefabs.Length)]);
            trashPool.Add(currentTrash);
            currentTrash.SetActive(false);
        }

        var pos = new Vector3(Random.Range(-xRadius, xRadius), gameObject.transform.position.y, Random.Range(-zRadius, zRadius));
        // Trash always has value -10 and a 30-second life, whatever its size.
        currentTrash.GetComponent<CollectibleItem>().Initialize(-10f, size, 30.0f);
        currentTrash.transform.position = pos;
        currentTrash.SetActive(true);
        var rb = currentTrash.GetComponent<Rigidbody>();
        var tq = new Vector3(Random.Range(-TORQUE, TORQUE), Random.Range(-TORQUE, TORQUE), Random.Range(-TORQUE, TORQUE));
        rb.AddTorque(tq, ForceMode.Impulse);
        Phonic.Play(dropSound, Phonic.Pitch(Random.Range(.8f, 1.2f)));
    }

    public void InitialDrop()
    {
        for (int i = 0; i < 5; i++)
        {
            // The opening shells live 18 to 30 seconds, so they do not all expire together.
            DropShell(Random.Range(minSize, maxSize), SHELL_LIFESPAN * Random.Range(.9f, 1.5f));
        }
    }

    public void Reset()
    {
        // Inactive items are reset too, which also restores their opacity and scale.
        foreach (var item in shellPool)
        {
            item.GetComponent<CollectibleItem>().ReturnToPool();
        }
        foreach (var item in trashPool)
        {
            item.GetComponent<CollectibleItem>().ReturnToPool();
        }
        maxSize = startMax;
        currentShellTime = 0f;
        currentShellInterval = GetNewInterval(minSpawnInterval, maxSpawnInterval);

        currentTrashTime = 0f;
        currentTrashInterval = GetNewInterval(minSpawnInterval*2, maxSpawnInterval*2);
    }

    void OnDrawGizmosSelected()
    {
        // Top     


        Vector3 topLeftFront = new Vector3(-xRadius, 0, -zRadius);
        // Gizmos are drawn at y 0 around the world origin, outlining the same x/z range the drops
        // use.
        Vector3 topLeftBack = new Vector3(-xRadius, 0, zRadius);
        Vector3 topRightFront = new Vector3(xRadius, 0, -zRadius);
        Vector3 topRightBack = new Vector3(xRadius, 0, zRadius);

        Gizmos.DrawLine(topLeftFront, topLeftBack);
        Gizmos.DrawLine(topLeftBack, topRightBack);
        Gizmos.DrawLine(topRightFront, topRightBack);
        Gizmos.DrawLine(topLeftFront, topRightFront);
    }
    public List<GameObject> GetValidPickups(float playerSize)
    {
        List<GameObject> validItems = new List<GameObject>();

        foreach (var item in shellPool)
        {
            // The comparison is inclusive: an item of size 3 counts for a playerSize of 3. Shells
            // and trash are both checked.
            if (item.activeInHierarchy && item.GetComponent<CollectibleItem>().Size >= playerSize)
            {
                validItems.Add(item);
            }
        }
        foreach (var item in trashPool)
        {
            if (item.activeInHierarchy && item.GetComponent<CollectibleItem>().Size >= playerSize)
            {
                validItems.Add(item);
            }
        }

        return validItems;
    }
}
