/*
 * On Awake it attaches AppView to its own object. It then starts the framework only if no object
 * named GameManager exists yet, and creates that object first.
 */
using UnityEngine;

namespace SimpleFramework {
    public class GlobalGenerator : MonoBehaviour {
        void Awake() {
            InitGameManager();
        }
        public void InitGameManager() {
            string name = "GameManager";
            gameObject.AddComponent<AppView>(); //这个逻辑类不同于其它
            GameObject game = GameObject.Find(name);
            if (game == null) {
                 game=new GameObject(name); 
                 game.name = name;
                 AppFacade.Instance.StartUp();   
            }
        }
    }
}
