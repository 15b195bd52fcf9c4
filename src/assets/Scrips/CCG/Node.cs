/*
 * Holds one state of a search tree over two armies, along with the move that produced it. The
 * constructor rebuilds both sides from a source state and resets their card play handlers.
 * CreateChild links a new state one level deeper, and Weight and InnerWeight score a state and its
 * best reachable descendant.
 */
using System.Collections.Generic;

namespace CCG
{
    public class Node
    {
        /// <summary>
        /// Describes one move. For Hit, Source is an Enemy party index and Target is a Player party
        /// index, or -1 for the hero; for Play, Source is the hand index and Target the party slot.
        /// </summary>
        public struct Action
        {
            public enum Type { Hit, Play, EndTurn }

            public Type Move;
            public int Source;
            public int Target;
            /// <summary>
            /// Holds whatever the played card's OnPlay returned, or null.
            /// </summary>
            public Dictionary<Ability, object> AbilitiesData;
        }


        /// <summary>
        /// Root nodes are 0 and each child is one more than its parent.
        /// </summary>
        public int Depth;
        public Army Player;
        public Army Enemy;
        public Action RecAction;
        public List<Node> Children;
        public Node Parent;


        /// <summary>
        /// Each side gets a new Army with a fixed IsPlayer flag and the source Power, and its hero,
        /// hand and party come from Clone calls given that new Army as owner. Play handlers on all
        /// four card collections are then set to Card.OnCardPlay.
        /// </summary>
        public Node(Army player, Army enemy)
        {
            Children = new List<Node>();
            this.Player = new Army() { IsPlayer = true, Power = player.Power };
            Player.Hero = player.Hero.Clone(Player);
            Player.Hand = player.Hand.Clone(Player);
            Player.Party = player.Party.Clone(Player);

            this.Enemy = new Army() { IsPlayer = false, Power = enemy.Power };
            Enemy.Hero = enemy.Hero.Clone(Enemy);
            Enemy.Hand = enemy.Hand.Clone(Enemy);
            Enemy.Party = enemy.Party.Clone(Enemy);

            Player.Hand.SetCardsPlayHandler(Card.OnCardPlay);
            Player.Party.SetCardsPlayHandler(Card.OnCardPlay);
            Enemy.Hand.SetCardsPlayHandler(Card.OnCardPlay);
            Enemy.Party.SetCardsPlayHandler(Card.OnCardPlay);
        }

        /// <summary>
        /// Builds a new node from this node's state, links it both ways and sets its depth one
        /// deeper. The caller then changes the child and sets RecAction.
        /// </summary>
        public Node CreateChild()
        {
            Node node = new Node(this.Player, this.Enemy);
            node.Parent = this;
            node.Depth = this.Depth + 1;
            this.Children.Add(node);
            return node;
        }

        /// <summary>фитнес-функция</summary>
        public int Weight
        {
            get
            {
                // Positive when the Enemy side outweighs the Player side, which is the side the
                // search maximises.
                return this.Enemy.Weight - this.Player.Weight;
            }
        }

        /// <summary>
        /// Gives the best score reachable from this node, the larger of its own Weight and every
        /// descendant's; for example, own 2 with children scoring 5 and -1 gives 5.
        /// </summary>
        public int InnerWeight
        {
            get
            {
                if (Children.Count == 0)
                    return Weight;

                int m = Weight;

                for (int i = 0; i < Children.Count; i++)
                {
                    int chM = Children[i].InnerWeight;

                    if (chM > m)
                        m = chM;
                }

                return m;
            }
        }

        /// <summary>
        /// Describes only the Enemy side: party slots as type (HP/ATK) with empty slots shown as
        /// null, then the hand's card types.
        /// </summary>
        public override string ToString()
        {
            string sParty = string.Empty;
            string sHand = string.Empty;

            for (int i = 0; i < Enemy.Party.Count; i++)
            {
                if (i > 0)
                    sParty += "; ";

                if (Enemy.Party[i] == null)
                    sParty += "null";
                else
                    sParty += string.Format("{0} ({1}/{2})", Enemy.Party[i].Data.Type, Enemy.Party[i].HP, Enemy.Party[i].ATK);
            }

            for (int i = 0; i < Enemy.Hand.Count; i++)
            {
                if (i > 0)
                    sHand += "; ";
                sHand += Enemy.Hand[i].Data.Type;
            }

            return string.Format("Party: [{0}]\nHand: [{1}]", sParty, sHand);
        }
    }
}
