/*
 * Chooses the Enemy side's next move by building a shallow tree of Node states in which only Enemy
 * units attack and only Enemy cards are played. Execute creates the root and calls Step, which
 * adds one child per candidate move through HitHero, HitUnits and the card loop, then recurses
 * into those children. Each child is its parent's state altered by one action, recorded in
 * RecAction so Execute can return the root child with the best reachable score.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CCG
{
    public static class Simulation
    {
        /// <summary>
        /// Step recurses while Depth is below this, so with 2 the tree reaches depth 3: children of
        /// depth-2 nodes are made but not expanded. The value also scales the EndTurn threshold in
        /// Execute.
        /// </summary>
        const int TREE_DEPTH = 2;

        public static Node.Action Execute(Army player, Army enemy)
        {
            Node root = new Node(player, enemy);

            Step(root);

            int a = root.Weight;
            Node targetNode = null;
            int max = int.MinValue;

            for (int i = 0; i < root.Children.Count; i++)
            {
                int m = root.Children[i].InnerWeight;
                // The strict comparison keeps the first child on ties.
                if (max < m)
                {
                    max = m;
                    targetNode = root.Children[i];
                }
            }

            // Ends the turn when no move was generated or the best line scores more than
            // TREE_DEPTH*2 (4) below the current state. For example, root 10 and best 5 gives -5,
            // so EndTurn; best 7 gives -3, so that child's action is returned.
            return (targetNode == null || max - a < -(TREE_DEPTH*2)) ? new Node.Action() { Move = Node.Action.Type.EndTurn } : targetNode.RecAction;
        }

        static void Step(Node node)
        {
            // The mask is indexed like the Player party, and its last entry marks whether the
            // Player hero may be attacked.
            bool[] targetsMask = node.Player.GetTargetsMask();
            
            bool bLetsAllHit = false;
            #region Walkers => Hero

            // If the Enemy's total available attack reaches the Player hero's HP, hero attacks are
            // generated and the normal move set below is skipped.
            if (targetsMask[targetsMask.Length - 1])
            {
                int enemyAtk = 0;
                for (int i = 0; i < node.Enemy.Party.Count; i++)
                {
                    if (node.Enemy.Party[i] != null && node.Enemy.Party[i].AbleToAttack)
                        enemyAtk += node.Enemy.Party[i].ATK;
                }
                
                if (enemyAtk >= node.Player.Hero.HP)
                {
                    HitHero(node);
                    bLetsAllHit = true;
                }
            }

            // With no Enemy taunters, the Player's combined attack is compared with the Enemy
            // hero's HP; when it reaches it, only attacks on Player units are generated. Both this
            // branch and the one above can apply to the same node.
            if (node.Enemy.Party.GetTaunters() == null)
            {
                int playerAtk = 0;
                for (int i = 0; i < node.Player.Party.Count; i++)
                {
                    if (node.Player.Party[i] != null && node.Player.Party[i].AbleToAttack)
                        playerAtk += node.Player.Party[i].ATK;
                }

                if (playerAtk >= node.Enemy.Hero.HP)
                {
                    HitUnits(node, targetsMask);
                    bLetsAllHit = true;
                }
            }

            #endregion

            // In the normal case, children come from all unit attacks, hero attacks if the mask
            // allows them, then card plays.
            if (!bLetsAllHit)
            {
                HitUnits(node, targetsMask);

                if (targetsMask[targetsMask.Length - 1])
                    HitHero(node);

                #region Play cards

                for (int i = 0; i < node.Enemy.Hand.Count; i++)
                {
                    // Cards costing more than the Enemy's remaining Power are skipped.
                    if (node.Enemy.Hand[i].Data.Cost > node.Enemy.Power)
                        continue;

                    // Each affordable card yields at most one child, placed in the first empty
                    // party slot; the break after creating it stops further slots.
                    for (int j = 0; j < node.Enemy.Party.Count; j++)
                    {
                        if (node.Enemy.Party[j] != null)
                            continue;

                        Node childNode = node.CreateChild();

                        // The child was built from this node, so index i selects the matching card
                        // in the child's hand.
                        Card card = childNode.Enemy.Hand[i];

                        //perform action
                        childNode.Enemy.Hand.Remove(card);
                        childNode.Enemy.Party.Insert(j, card);
                        childNode.Enemy.Power -= card.Data.Cost;

                        // Play and end-of-turn effects run against the child's Player army, and
                        // OnPlay's result is stored with the action.
                        Dictionary<Ability, object> datas = null;
                        if (card.OnPlay != null)
                            datas = card.OnPlay(card, childNode.Player, null, null);
                        if (card.OnEndOfTurn != null)
                            card.OnEndOfTurn(card, childNode.Player, null, null);

                        //setup triger for this node

                        childNode.RecAction = new Node.Action()
                        {
                            Move = Node.Action.Type.Play,
                            Source = i,
                            Target = j,
                            AbilitiesData = datas
                        };

                        break;
                    }
                }

                #endregion
            }

            if (node.Depth < TREE_DEPTH)
                for (int i = 0; i < node.Children.Count; i++)
                    Step(node.Children[i]);
        }

        /// <summary>
        /// Adds one child per Enemy unit able to attack, in which that unit hits the Player hero;
        /// Target -1 marks the hero.
        /// </summary>
        static void HitHero(Node node)
        {
            for (int i = 0; i < node.Enemy.Party.Count; i++)
            {
                if (node.Enemy.Party[i] == null || !node.Enemy.Party[i].AbleToAttack)
                    continue;

                Node childNode = node.CreateChild();

                childNode.Enemy.Party[i].Hit(childNode.Player.Hero);

                childNode.RecAction = new Node.Action()
                {
                    Move = Node.Action.Type.Hit,
                    Source = i,
                    Target = -1
                };
            }
        }

        /// <summary>
        /// Adds one child for each pair of a Player unit allowed by the mask and an Enemy unit able
        /// to attack. For example, two targets and three attackers give six children; Source is the
        /// attacker's Enemy index and Target the Player index.
        /// </summary>
        static void HitUnits(Node node, bool[] mask)
        {
            for (int i = 0; i < node.Player.Party.Count; i++)
            {
                if (!mask[i] || node.Player.Party[i] == null)
                    continue;

                for (int j = 0; j < node.Enemy.Party.Count; j++)
                {
                    if (node.Enemy.Party[j] == null || !node.Enemy.Party[j].AbleToAttack)
                        continue;

                    Node childNode = node.CreateChild();

                    childNode.Enemy.Party[j].Hit(childNode.Player.Party[i]);

                    childNode.RecAction = new Node.Action()
                    {
                        Move = Node.Action.Type.Hit,
                        Source = j,
                        Target = i
                    };
                }
            }
        }
    }
}
