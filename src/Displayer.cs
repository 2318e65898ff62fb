using UnityEngine;

namespace Calrano
{
    /// <summary>
    /// Shows one item: its children, the item's content, are turned on when it is activated and
    /// off when it is deactivated.
    /// </summary>
    public class Displayer : BaseEntity
    {
        void Start()
        {
            InitializeEntity();
        }


        public override void InitializeUI(bool bImmediate)
        {
            foreach (Transform child in transform)
                child.gameObject.SetActive(true);
        }


        public override void FinalizeUI(bool bImmediate)
        {
            foreach (Transform child in transform)
                child.gameObject.SetActive(false);
        }
    }
}
