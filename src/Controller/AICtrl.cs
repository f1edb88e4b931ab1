using UnityEngine;

namespace Controller
{
	public class AICtrl : MonoBehaviour
	{
		public AIMode[] aiMode;

		// Use this for initialization
		void Start ()
		{
		}

		void OnEnable()
		{
		}

		void OnDisable()
		{
		}

		// Update is called once per frame
		void Update ()
		{
            
		}

        /// <summary>
        /// 根据角色获得角色的ai数据（可以重载，参数可以为string，int等）
        /// </summary>
        /// <param name="aiNum">Ai number.</param>
	    public AIMode returnAI(int aiNum)
        {
            return aiMode[aiNum];
        }
	}
}
