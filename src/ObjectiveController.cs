/*
 * Keeps the chosen objectives and modifiers, each mapped to a completed flag, and turns them into
 * a coin reward. Before a game, AddObjective and AddModifier change these sets and return a reward
 * preview from CalculateTotalReward. On StartGame one UI row is built per entry, and any prefab
 * the data gives is spawned. Progress and completion events update the objective rows only. Once
 * every objective row reports completion, the full reward is shown and paid through AddCoins, and
 * both sets are emptied. GameOver instead pays only the base rewards of objectives already flagged
 * complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveController : MonoBehaviour
{
    /// <summary>
    /// Each value stays false until ObjectiveCompleted arrives for that type.
    /// </summary>
    public Dictionary<ObjectiveType, bool> objectives = new ();
    public Dictionary<ObjectiveType, bool> modifiers = new ();
    
    public ObjectivesSO objectivesData;
    public ObjectivesSO modifiersData;
    
    [SerializeField] private Transform objectivesRoot;
    [SerializeField] private UIObjectiveItem objectivePrefab;
    [SerializeField] private UIResults uiResults;

    /// <summary>
    /// Holds rows for objectives only, not modifiers, so the indexers in the progress and
    /// completion handlers throw KeyNotFoundException for a type with no row.
    /// </summary>
    private Dictionary<ObjectiveType, UIObjectiveItem> objectiveUI = new ();
    
    void Start()
    {
        Events.StartGame += OnStartGame;
        Events.EndGame += Clear;
        Events.GameOver += OnGameOver;
        Events.ObjectiveCompleted += OnCompleteObjective;
        Events.ObjectiveProgress += OnProgressObjective;
    }

    void OnDestroy()
    {
        Events.StartGame -= OnStartGame;
        Events.EndGame -= Clear;
        Events.GameOver -= OnGameOver;
        Events.ObjectiveCompleted -= OnCompleteObjective;
        Events.ObjectiveProgress -= OnProgressObjective;
    }

    public int AddObjective(ObjectiveType type, bool add)
    {
        if (add)
        {
            // Dictionary.Add throws ArgumentException if the type is already present; Remove on an
            // absent type just returns false.
            objectives.Add(type, false);
        }
        else
        {
            objectives.Remove(type);
        }
        
        return CalculateTotalReward();
    }
    
    public int  AddModifier(ObjectiveType type, bool add)
    {
        if (add)
        {
            modifiers.Add(type, false);
        }
        else
        {
            modifiers.Remove(type);
        }
        
        return CalculateTotalReward();       
    }

    /// <summary>
    /// Each objective after the first raises the multiplier by countMultiplier and scales the
    /// running total before adding its own reward. With rewards 10, 20, 30 and countMultiplier 0.5:
    /// 10, then 10*1.5+20=35, then 35*2.0+30=100. The result therefore depends on dictionary
    /// enumeration order. Completion flags are ignored, and modifiers are added flat without
    /// scaling.
    /// </summary>
    private int CalculateTotalReward()
    {
        float reward = 0f;
        float multiplier = 1;
        int count = 0;
        foreach (var item in objectives)
        {
            int objectiveReward = objectivesData.GetReward(item.Key);
            if (count > 0)
            {
                multiplier += objectivesData.countMultiplier;
                reward *= multiplier;
            }
            reward += objectiveReward;
            count++;
        }
        
        // add modifiers
        foreach (var item in modifiers)
        {
            reward += modifiersData.GetReward(item.Key);
        }
        
        return Mathf.RoundToInt(reward);
    }
    
    void OnStartGame()
    {
        foreach (var item in objectives)
        {
            UIObjectiveItem objUI = Instantiate(objectivePrefab, objectivesRoot);
            Objective obj = objectivesData.GetObjective(item.Key);
            objUI.Init(obj);
            if (obj.prefab != null)
            {
                Instantiate(obj.prefab);
            }
            
            objectiveUI.Add(item.Key, objUI);
        }
        
        foreach (var item in modifiers)
        {
            UIObjectiveItem objUI = Instantiate(objectivePrefab, objectivesRoot);
            Objective obj = modifiersData.GetObjective(item.Key);
            objUI.Init(obj);
            if (obj.prefab != null)
            {
                Instantiate(obj.prefab);
            }
        }        
    }

    /// <summary>
    /// Runs on EndGame and leaves the objective and modifier sets untouched. Destroy takes effect
    /// after the current frame, so the children can be destroyed while they are being enumerated.
    /// </summary>
    void Clear()
    {
        objectiveUI.Clear();

        foreach (Transform t in objectivesRoot)
        {
            Destroy(t.gameObject);
        }
    }

    public void OnCompleteObjective(ObjectiveType objectiveType)
    {
        objectiveUI[objectiveType].Complete();
        
        objectives[objectiveType] = true;

        CheckCompleteAllObjectives();
    }
    
    void OnProgressObjective(ObjectiveType objectiveType, float progress)
    {
        objectiveUI[objectiveType].Progress(progress);
    }

    private void CheckCompleteAllObjectives()
    {
        // Completion is judged from the UI rows, not from the objectives flags. With no rows, the
        // reward is paid at once.
        foreach (var item in objectiveUI)
        {
            if (!item.Value.IsCompleted)
            {
                return;
            }
        }

        //All objectives completed
        int reward = CalculateTotalReward();
        // The reward is computed before both sets are cleared, since both feed the calculation.
        uiResults.Show(objectives, modifiers, reward);
        objectives.Clear();
        modifiers.Clear();
        Events.AddCoins?.Invoke(reward);
    }
    
    void OnGameOver()
    {
        // Pays only the base reward of completed objectives, with no count multiplier and no
        // modifiers.
        int reward = CalculateReward();
        uiResults.Show(objectives, modifiers, reward);
        objectives.Clear();
        modifiers.Clear();
        Events.AddCoins?.Invoke(reward);
    }

    private int CalculateReward()
    {
        float reward = 0;
        foreach (var item in objectives)
        {
            if (item.Value)
            {
                reward += objectivesData.GetReward(item.Key);
            }
        }
        
        return Mathf.RoundToInt(reward);
    }

    [ContextMenu("Complete All")]
    private void DebugCompleteAllObjectives()
    {
        AddObjective(ObjectiveType.Delivery, true);
        objectives[ObjectiveType.Delivery] = true;
        CheckCompleteAllObjectives();
        objectives.Clear();
    }
}
