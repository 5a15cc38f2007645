/*
 * Builds a small world of two entity classes, Order keyed by a character Code and Line keyed by an
 * integer Id with a parent-object property that reaches its Order, and checks it from two sides.
 * The first test verifies the world and reads the SQL predicate of the Order key. The second
 * compiles the path order.Code against an Order registered as a global and collects the edit
 * constraints that path yields for a Line. The world's message provider shapes the constraint text
 * the second test compares.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Xunit;

namespace Backend.Tests.Kernel
{
    /// <summary>A world of two entities: Order (Code), and Line (Id), whose parent object is its Order.</summary>
    public sealed class OrderWorld : VallaraBaseWorld
    {
        public readonly Order.Factory OrderFactory;
        public readonly Line.Factory LineFactory;
        private readonly Manager.Factory _root;

        public OrderWorld() : base("Orders", "1.0")
        {
            // OrderFactory has to exist before LineFactory is built, since the Line factory's
            // constructor reads world.OrderFactory for its Header property; in the other order it
            // would get null.
            _root = new Manager.Factory(this);
            OrderFactory = new Order.Factory(this);
            LineFactory = new Line.Factory(this);
            // Replaces the message provider so a missing mandatory value reads as class name, dot,
            // property name, which the second test matches word for word.
            DetailedMessageProvider = new ClassNamingMessages();
        }

        /// <summary>Names the class of the object that misses a mandatory property.</summary>
        private sealed class ClassNamingMessages : VallaraDetailedMessageProvider
        {
            protected override string MandatoryPropertyIsNotSet(VallaraTransactable instance, VallaraProperty mandatoryProperty)
            {
                // For an Order whose Code is unset this gives "Order.Code is missing".
                return instance.GetType().Name + "." + mandatoryProperty.Name + " is missing";
            }
        }

        protected override PrinoraBaseMainManager.Factory RootFactory { get { return _root; } }
    }

    [Serializable]
    public sealed class Order : VallaraBaseObject
    {
        [Serializable]
        public sealed class Factory : VallaraBaseObject.Factory
        {
            public readonly VallaraProperty CodeProperty;

            internal Factory(VallaraBaseWorld world) : base(world, typeof(Order), "Order")
            {
                IsEntity = true;
                CodeProperty = new VallaraProperty(this, "Code", VallaraCharacter.DefaultDomain, VallaraProperty.Flags.Mandatory);
                MakePrimaryKey("IdxPrimaryKey", CodeProperty);
            }

            public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new Order(this, mainMng); }
        }

        private Order(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
    }

    [Serializable]
    public sealed class Line : VallaraBaseObject
    {
        [Serializable]
        public sealed class Factory : VallaraBaseObject.Factory
        {
            internal Factory(OrderWorld world) : base(world, typeof(Line), "Line")
            {
                IsEntity = true;
                VallaraProperty id = new VallaraProperty(this, "Id", VallaraInteger.Int32Domain, VallaraProperty.Flags.Mandatory);
                new VallaraProperty(this, "OrderCode", VallaraCharacter.DefaultDomain, VallaraProperty.Flags.Mandatory);
                // The path text refers by name to the "IdxPrimaryKey" index made on Order and to
                // the OrderCode property above, so renaming either means changing this text too.
                new VallaraProperty(this, "Header", world.OrderFactory, "Order.IdxPrimaryKey(OrderCode)", VallaraProperty.Flags.ParentObject);
                MakePrimaryKey("IdxPrimaryKey", id);
            }

            public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new Line(this, mainMng); }
        }

        private Line(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
    }

    public class MetaClassTests
    {
        [Fact]
        public void WorldWithAParentObjectPropertyIsVerifiedAndItsCharacterKeysAreQuotedInSql()
        {
            OrderWorld world = new OrderWorld();
            world.Verify();
            // The key value is the char 'A'; with the MySql dialect the predicate quotes it,
            // giving Code='A'.
            Assert.Equal("Code='A'", world.OrderFactory.PrimaryKey.GetSqlPredicate(PrinoraSqlDialect.FindByName("MySql"), new object[] { 'A' }));
        }

        [Fact]
        public void EditConstraintsOfAPathAreTakenOnTheObjectThePathReaches()
        {
            OrderWorld world = new OrderWorld();
            world.Verify();
            VallaraGlobalVariableRegistry globals = new VallaraGlobalVariableRegistry();
            // A fresh Order with no main manager and no Code set, so its mandatory Code is missing
            // when constraints are taken.
            globals.RegisterGlobalValue("order", world.OrderFactory.NewInstance((VallaraMainManager)null));
            VallaraExpression orderCode = world.OrderFactory.ExpressionCompiler.MakePropertyGet(new VallaraCompilationContext(),
                new VallaraGlobalVariableExpression("order", world.OrderFactory), "Code");
            VallaraValidateConstraints constraints = new VallaraValidateConstraints();
            // The instance passed is a new Line, yet the expected message names Order, the object
            // the path order.Code reaches.
            orderCode.AddEditConstraints(new VallaraEvaluationContext(globals), world.LineFactory.NewInstance((VallaraMainManager)null), "Code", constraints);
            Assert.Equal("Order.Code is missing", constraints[0].Message);
        }
    }
}
